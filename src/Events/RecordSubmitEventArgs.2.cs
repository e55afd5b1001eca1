namespace TELTATRO.Identity.UI.BlazorComponents.Events;

/// <summary>
///  Provides data for a record edit form's Submit event.
/// </summary>
public class RecordSubmitEventArgs : EventArgs
{
    /// <summary>
    /// Identifier for the record being edited on the form.
    /// </summary>
    public string? ID { get; }

    /// <summary>
    /// A dictionary that represents the edit model that is bound to input fields of the edit form.
    /// </summary>
    public IDictionary<string,object> Data { get; }

    /// <summary>
    /// True if the edit form represents a new record else false.
    /// </summary>
    public bool IsNew { get; }
    
    /// <summary>
    /// Creates an instance of the class
    /// </summary>
    /// <param name="id">Identifier for the record being edited on the form.</param>
    /// <param name="isNew">True if the edit form represents a new record else false.</param>
    /// <param name="data">A dictionary that represents the edit model that is bound to input fields of the edit form.</param>
    public RecordSubmitEventArgs(string? id, bool isNew, IDictionary<string, object> data)
    {
        // ID is nullable and stored without checks, so handlers must allow for a null identifier.
        ID = id;
        IsNew = isNew;
        // Data is the same dictionary the caller passed; unlike the before-submit args there is no
        // Cancelled flag, so the submit cannot be stopped from here.
        Data = data;
    } 
}
