// Stands in for the DTM framework's edit context (uFdiDtm.DeviceUI.Model), which no registry serves: only what PrideRen.Ui and the example use.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using uFdiDtm.DeviceUI.ViewModel;

namespace uFdiDtm.DeviceUI.Model
{
    /// <summary>
    /// The values that a device page edits: pending changes over the committed values.
    /// </summary>
    public class EditContext
    {
        /// <summary>
        /// SetValue stores into the pending map and raises Changed on the caller's thread. GetValue
        /// takes a pending value before a committed one, else null. BeginCommit copies pending into
        /// committed and BeginRevert only clears it. Each runs on a task that then raises Changed
        /// from the worker thread and passes the task to the callback.
        /// </summary>
        private readonly Dictionary<string, object> _Committed = new Dictionary<string, object>();
        private readonly Dictionary<string, object> _Pending = new Dictionary<string, object>();

        public EditContext(DeviceUiHostViewModelBase deviceUiHostViewModel)
        {
            DeviceUiHostViewModel = deviceUiHostViewModel;
        }

        public event Action Changed;

        public DeviceUiHostViewModelBase DeviceUiHostViewModel { get; private set; }

        public bool HasChanges
        {
            get { lock (_Pending) { return _Pending.Count != 0; } }
        }

        public void SetValue(string name, object value)
        {
            lock (_Pending)
            {
                _Pending[name] = value;
            }
            Changed?.Invoke();
        }

        public object GetValue(string name)
        {
            lock (_Pending)
            {
                object value;
                return _Pending.TryGetValue(name, out value) || _Committed.TryGetValue(name, out value) ? value : null;
            }
        }

        public IAsyncResult BeginCommit(AsyncCallback callback, object state)
        {
            return Run(() =>
            {
                foreach (KeyValuePair<string, object> change in _Pending)
                {
                    _Committed[change.Key] = change.Value;
                }
            }, callback, state);
        }

        public void EndCommit(IAsyncResult asyncResult)
        {
            ((Task)asyncResult).GetAwaiter().GetResult();
        }

        public IAsyncResult BeginRevert(AsyncCallback callback, object state)
        {
            return Run(() => { }, callback, state);
        }

        public void EndRevert(IAsyncResult asyncResult)
        {
            EndCommit(asyncResult);
        }

        /// <summary>
        /// Applies the pending values on a worker thread, drops them, raises Changed, then calls back.
        /// </summary>
        private IAsyncResult Run(Action apply, AsyncCallback callback, object state)
        {
            Task task = Task.Factory.StartNew(_ =>
            {
                lock (_Pending)
                {
                    apply();
                    _Pending.Clear();
                }
                Changed?.Invoke();
            }, state);
            if (callback != null)
            {
                task.ContinueWith(done => callback(done));
            }
            return task;
        }
    }
}
