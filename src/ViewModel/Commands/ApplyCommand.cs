/*
 * A WPF command that commits the pending edits of whichever edit context the EditContextManager
 * reports as active. The constructor subscribes to the manager's active-context event. Each switch
 * moves the Changed subscription from the old context to the new one and re-queries the command
 * state, so the button follows the edits of one context at a time. CanExecute is true only when a
 * context is active and reports changes. Execute shows the host's progress view, starts an
 * asynchronous commit, and the completion callback ends it and hides the view. Dispose removes
 * both subscriptions.
 */
using System.Windows.Input;
using uFdiDtm.DeviceUI.Model;
using System.Windows.Threading;
using uDTM.Common;
using System;

namespace PrideRen.Ui.ViewModel.Commands
{
    internal class ApplyCommand : ICommand, IDisposable
    {
        private EditContextManager editContextManager;

        private Dispatcher dispatcher;

        /// <summary>
        /// Holds the last context passed to ActiveEditContextChanged; it stays null until the first
        /// notification, so the command is disabled until then.
        /// </summary>
        private EditContext _activeEditContext;
        private ILogger _Log;

        public ApplyCommand(Dispatcher dispatcher, EditContextManager editContextManager,ILogger _Log)
        {
            this.editContextManager = editContextManager;
            this.editContextManager.ActiveEditContextChanged += ActiveEditContextChanged;

            this.dispatcher = dispatcher;
            this._Log=_Log;
        }



        /// <summary>
        /// The old context is unhooked before the new one is hooked, so edits in a context that is
        /// no longer active do not re-raise CanExecuteChanged.
        /// </summary>
        private void ActiveEditContextChanged(EditContext oldContext, EditContext newContext)
        {
            _Log.Info("ApplyCommand (+) ActiveEditContextChanged");

            if (oldContext != null)
            {
                oldContext.Changed -= EditContextChanged;
            }
            if (newContext != null)
            {
                newContext.Changed += EditContextChanged;
            }

            _activeEditContext = newContext;
            RaiseCanExecuteChanged();
            _Log.Info("ApplyCommand (+) CanExecute");

        }

        /// <summary>
        /// For example, with no active context, or with one whose HasChanges is false, this returns
        /// false and the bound control is disabled.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return (_activeEditContext != null && _activeEditContext.HasChanges);
        }

        private void EditContextChanged()
        {
            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The outer check skips the dispatcher round trip when nothing listens. Invoke runs the
        /// lambda synchronously on the dispatcher's thread, so handlers are raised there even when
        /// the context reports from another thread. The inner check repeats the test because
        /// handlers can detach before the lambda runs.
        /// </summary>
        private void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                dispatcher.Invoke(new Action(() =>
                                     {
                                         if (CanExecuteChanged != null)
                                         {
                                             CanExecuteChanged(this, new EventArgs());
                                         }
                                     }));
            }
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            _Log.Info("ApplyCommand (+) Execute");
            // A null context means no active context has been announced yet, so nothing is
            // committed and the progress view is left untouched.
            if (_activeEditContext == null)
            {
                _Log.Error("ApplyCommand::Execute:not able to load editContext manager.EditContextManager is null");
                return;
            }
            _activeEditContext.DeviceUiHostViewModel.IsShowProgressView = true;
            // The callback ends the commit on the context it began on, even if the active one changed.
            EditContext editContext = _activeEditContext;
            try
            {
                // The commit is asynchronous; the callback passed here ends it, and null is given
                // as the state object.
                _activeEditContext.BeginCommit((asyncResult) =>
                {
                    try
                    {
                        editContext.EndCommit(asyncResult);
                    }
                    catch (Exception ex)
                    {
                        // A failing EndCommit is logged instead of escaping the callback, and the
                        // finally block below still hides the progress view on that context.
                        _Log.Exception($"ApplyCommand::Execute:not able to load editContext manager.EditContextManager is null {ex.Message}", ex);
                    }
                    finally
                    {
                        editContext.DeviceUiHostViewModel.IsShowProgressView = false;
                    }
                }, null);
            }
            catch (Exception ex)
            {
                // If BeginCommit itself throws, the progress view shown before the call is hidden
                // here so it does not stay visible.
                _Log.Error( string.Format("ApplyCommand::Execute:EditContext's BeginCommit is failed \n {0}", ex.ToString()));
                _activeEditContext.DeviceUiHostViewModel.IsShowProgressView = false;
            }
            _Log.Info("ApplyCommand (-)  Execute");

        }

        public void Dispose()
        {
            Dispose(true);
        }


        /// <summary>
        /// Both handlers are detached and the references cleared, so the manager and the context no
        /// longer call into a disposed command; calling this a second time finds the fields null
        /// and does nothing.
        /// </summary>
        private void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                //dispose managed resources 
                if (editContextManager != null)
                {
                    editContextManager.ActiveEditContextChanged -= ActiveEditContextChanged;
                    editContextManager = null;

                }
                if (_activeEditContext != null)
                {
                    _activeEditContext.Changed -= EditContextChanged;
                    _activeEditContext = null;
                }
            }

        }
    }
}
