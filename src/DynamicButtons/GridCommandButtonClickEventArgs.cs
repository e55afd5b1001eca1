/*
 * Click payload for a grid button: a user ID and an optional row.
 */
namespace TELTATRO.Identity.UI.BlazorComponents.DynamicButtons
{
    public class GridCommandButtonClickEventArgs<TRecord>
    {
        public Guid UserID { get; set; }
        public TRecord? Data { get; set; }
    }
}
