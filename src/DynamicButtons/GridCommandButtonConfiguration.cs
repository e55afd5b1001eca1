/*
 * Defines a custom grid button: key, label, icon CSS, and the async handler receiving its click
 * arguments.
 */
namespace TELTATRO.Identity.UI.BlazorComponents.DynamicButtons
{
    public class GridCommandButtonConfiguration<TGridRecord>
    {
        public string ButtonKey { get; set; }
        public string ButtonText { get; set; }
        public string ButtonIconCss { get; set; }
        public Func<GridCommandButtonClickEventArgs<TGridRecord>, Task> ButtonClicked { get; set; }
    }
}
