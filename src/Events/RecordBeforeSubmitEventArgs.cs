using System;
using System.Collections.Generic;

namespace TELTATRO.Identity.UI.BlazorComponents.Events;

/// <summary>
///  Provides data for a record edit form's BeforeSubmit event.
/// </summary>
public class RecordBeforeSubmitEventArgs : EventArgs
{
    /// <summary>
    /// Creates an instance of the class
    /// </summary>
    /// <param name="id">Identifier for the record being edited on the form.</param>
    /// <param name="isNew">True if the edit form represents a new record else false..</param>
    /// <param name="data">A dictionary that represents the edit model that is bound to input fields of the edit form.</param>
    public RecordBeforeSubmitEventArgs(string id, bool isNew, IDictionary<string, object> data)
    {
        ID = id;
        IsNew = isNew;
        // Handlers opt out by setting Cancelled to true; starting at false means the submit goes
        // ahead unless some handler cancels it.
        Cancelled = false;
        // The dictionary is stored as given, not copied, so changes a handler makes to it are
        // visible to whoever raised the event.
        Data = data;
    }

    /// <summary>
    /// Identifier for the record being edited on the form.
    /// </summary>
    public string ID { get; }
    /// <summary>
    /// True if the edit form represents a new record else false.
    /// </summary>
    public bool IsNew { get; }
    /// <summary>
    /// A dictionary that represents the edit model that is bound to input fields of the edit form.
    /// </summary>
    public IDictionary<string, object> Data { get; }
    /// <summary>
    /// Handlers set this to true to stop the submission; every new instance starts false.
    /// If set to true the submit process will be cancelled for the form. It is false when the instance is created.
    /// </summary>
    public bool Cancelled { get; set; }
}
