using System;
using System.Collections.Generic;

namespace TELTATRO.Identity.UI.BlazorComponents.Events;

public class RecordBeforeSubmitEventArgs : EventArgs
{
    public RecordBeforeSubmitEventArgs(string id, bool isNew, IDictionary<string, object> data)
    {
        ID = id;
        IsNew = isNew;
        Cancelled = false;
        Data = data;
    }

    public string ID { get; }
    public bool IsNew { get; }
    public IDictionary<string, object> Data { get; }
    /// <summary>
    /// Handlers set this to true to stop the submission; every new instance starts false.
    /// </summary>
    public bool Cancelled { get; set; }
}
