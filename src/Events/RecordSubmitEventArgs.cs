using System;
using System.Collections.Generic;

namespace TELTATRO.Identity.UI.BlazorComponents.Events;

/// <summary>
///  Provides data for a record edit form's Submit event.
/// Same data as RecordBeforeSubmitEventArgs but without Cancelled, so handlers cannot stop
/// anything.
/// </summary>
public class RecordSubmitEventArgs : EventArgs
{
    /// <summary>
    /// Creates an instance of the class
    /// </summary>
    /// <param name="id">Identifier for the record being edited on the form.</param>
    /// <param name="isNew">True if the edit form represents a new record else false.</param>
    /// <param name="data">A dictionary that represents the edit model that is bound to input fields of the edit form.</param>
    public RecordSubmitEventArgs(string id, bool isNew, IDictionary<string, object> data)
    {
        ID = id;
        IsNew = isNew;
        // Data is the same dictionary the caller passed; unlike the before-submit args there is no
        // Cancelled flag, so the submit cannot be stopped from here.
        Data = data;
    }

    /// <summary>
    /// Identifier for the record being edited on the form.
    /// </summary>
    public string ID { get; }
    /// <summary>
    /// A dictionary that represents the edit model that is bound to input fields of the edit form.
    /// </summary>
    public IDictionary<string, object> Data { get; }
    /// <summary>
    /// True if the edit form represents a new record else false.
    /// </summary>
    public bool IsNew { get; }
}
