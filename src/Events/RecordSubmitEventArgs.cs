using System;
using System.Collections.Generic;

namespace TELTATRO.Identity.UI.BlazorComponents.Events;

/// <summary>
/// Same data as RecordBeforeSubmitEventArgs but without Cancelled, so handlers cannot stop
/// anything.
/// </summary>
public class RecordSubmitEventArgs : EventArgs
{
    public RecordSubmitEventArgs(string id, bool isNew, IDictionary<string, object> data)
    {
        ID = id;
        IsNew = isNew;
        Data = data;
    }

    public string ID { get; }
    public IDictionary<string, object> Data { get; }
    public bool IsNew { get; }
}
