/*
 * Sends commands to the game server one at a time through the platform's HTTP provider and hands
 * each answer to the handler registered for its type. An error answer, or a failed request,
 * reaches OnError with its code and level.
 */
using System;
using System.Collections.Generic;
using Veltetor.CSAGA.Data;
using Veltetor.Net;

namespace Veltetor.CSAGA.Services
{
    public partial class GameService : IGameService, IDisposable
    {
        /// <summary>
        /// Shared by every instance and created by the first constructor; it turns commands into
        /// request data and answer data back into commands.
        /// </summary>
        private static Serializer serializer;

        private ISystemServiceProvider provider;
        private IHttpServiceProvider http;
        private Queue<ICommand> queue = new Queue<ICommand>();
        /// <summary>
        /// Maps an answer's exact runtime type to its handler; filled by RegisterHandlers in the
        /// constructor.
        /// </summary>
        private Dictionary<Type, Action<ICommand>> handlers = new Dictionary<Type, Action<ICommand>>();
        /// <summary>
        /// The request in flight, or null when there is none; at most one request is out at a time.
        /// </summary>
        private HttpRequest pending;
        private DateTime sentTime;
        private string session;
        private bool isEnabled;

        public event Action<bool> OnBusy;
        public event ErrorDelegate OnError;

        /// <summary>
        /// The newest instance becomes Global.Service. Models are created before handlers are
        /// registered, so no handler can meet a null model.
        /// </summary>
        public GameService(ISystemServiceProvider provider)
        {
            if (serializer == null)
            {
                serializer = new Serializer();
            }
            this.provider = provider;
            Global.Service = this;
            CreateModels();
            RegisterHandlers();
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
        }

        public void Enable()
        {
            isEnabled = true;
        }

        /// <summary>
        /// Queued commands and the request in flight are dropped, and the response handler is
        /// unsubscribed so an answer arriving later is not processed.
        /// </summary>
        public void Dispose()
        {
            isEnabled = false;
            queue.Clear();
            pending = null;
            if (http != null)
            {
                http.OnResponse -= OnResponse;
                http = null;
            }
        }

        /// <summary>
        /// Lets the local objects that collect changes send them.
        /// </summary>
        public void TriggerEvent()
        {
            LocalObject<GalleryInfo>.Instance.TriggerEvent();
        }

        /// <summary>
        /// Queues the command; it is sent when the commands before it are answered.
        /// </summary>
        public void SendCommand(ICommand cmd)
        {
            queue.Enqueue(cmd);
            // Sending starts here only when nothing is in flight; otherwise OnResponse sends this
            // command after the ones ahead of it are answered.
            if (pending == null)
            {
                SendNext();
            }
        }

        void SendNext()
        {
            // Callers enqueue first or check Count, so the queue is non-empty here; Dequeue would
            // throw on an empty queue. OnBusy(true) is raised for each request sent.
            ICommand cmd = queue.Dequeue();
            pending = new HttpRequest();
            pending.Session = session;
            pending.Data = serializer.Serialize(cmd);
            if (OnBusy != null)
            {
                OnBusy(true);
            }
            Post();
        }

        void Post()
        {
            // The HTTP provider is fetched on every send; when a different object comes back, the
            // handler moves to it, so answers arrive through exactly one subscription.
            IHttpServiceProvider current = provider.GetHttpServiceProvider();
            if (!ReferenceEquals(current, http))
            {
                if (http != null)
                {
                    http.OnResponse -= OnResponse;
                }
                http = current;
                http.OnResponse += OnResponse;
            }
            sentTime = DateTime.Now;
            http.SendRequest(pending);
        }

        void OnResponse(HttpResponse res)
        {
            // Answers to any request other than the one in flight are ignored.
            if (res.Request != pending)
            {
                return;
            }
            // Cleared before dispatch so a handler that calls SendCommand sends at once; pending
            // is then set again and the block below does nothing.
            pending = null;
            if (!string.IsNullOrEmpty(res.Error))
            {
                // A failed request drops every queued command, not just the failed one, before the
                // error is raised.
                queue.Clear();
                RaiseError(ErrorCode.NetFail, res.Error, ErrorLevel.Error);
            }
            else
            {
                Dispatch(serializer.DeSerialize(res.Data));
            }
            if (pending == null)
            {
                if (queue.Count > 0)
                {
                    SendNext();
                }
                else
                {
                    TriggerEvent();
                    // Checked again after TriggerEvent, so OnBusy(false) is not raised while a
                    // request started during it is in flight.
                    if (pending == null && OnBusy != null)
                    {
                        OnBusy(false);
                    }
                }
            }
        }

        void RegisterHandlers()
        {
            Register<Commands.RegularError>(OnRegularError);
            Register<Commands.InvalidOperation>(OnInvalidOperation);
            RegisterAccountHandlers();
            RegisterCardHandlers();
            RegisterQuestHandlers();
            RegisterShopHandlers();
            RegisterSocialHandlers();
        }

        void Dispatch(ICommand cmd)
        {
            Action<ICommand> handler;
            // Looked up by exact type, so an answer with no registered handler is dropped
            // silently.
            if (handlers.TryGetValue(cmd.GetType(), out handler))
            {
                handler(cmd);
            }
        }

        void Register<T>(Action<T> handler) where T : ICommand
        {
            // A later registration for the same type replaces the earlier one; the wrapper casts
            // the command back to T.
            handlers[typeof(T)] = delegate(ICommand cmd) { handler((T)cmd); };
        }

        void RaiseError(ErrorCode code, string message, ErrorLevel level)
        {
            // Logged as the code followed by a colon and the message, before any OnError handler
            // runs.
            provider.ShowLog((int)level, code + ": " + message);
            if (OnError != null)
            {
                OnError(code, message, level);
            }
        }

        void OnRegularError(Commands.RegularError cmd)
        {
            // When OnAccountNotExists returns true the answer counts as handled and no error is
            // raised; any other status goes to RaiseError with the server's text and category.
            if (cmd.Status == ErrorCode.AccountNotExists && OnAccountNotExists())
            {
                return;
            }
            RaiseError(cmd.Status, cmd.Value, cmd.Category);
        }

        void OnInvalidOperation(Commands.InvalidOperation cmd)
        {
            RaiseError(ErrorCode.InvalidOperation, cmd.Value, ErrorLevel.Error);
        }
    }
}
