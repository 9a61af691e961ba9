// Stand-in for the SIP soft-phone and the office PBX: there is no SIP stack here, so "registered" means that
// a TCP connection to the PBX's Address:Port opened; dialing only reports the call states.
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace PhoneStation
{
    public enum RegStates { Registered, Failed, Unregistered }

    public enum CallStates { InRinging, RemoteUserRejectedCall, EndCall, FallDown, ResourceReserveError }

    public class SoftPhone
    {
        const int ConnectTimeoutMs = 3000;
        readonly object _lock = new object();
        TcpClient _client;
        bool _registered;
        int _attempt;
        SynchronizationContext _context;

        public string Address { get; set; }
        public int Port { get; set; }
        public string User { get; set; }
        public string Password { get; set; }

        public event EventHandler<RegStates> NewLineState;
        public event EventHandler<CallStates> NewCallState;

        /// <summary>Connects to Address:Port in the background; raises NewLineState(Registered) or (Failed).</summary>
        public void SoftPhoneCreate()
        {
            _context = SynchronizationContext.Current;
            int attempt;
            lock (_lock)
            {
                Drop();
                attempt = ++_attempt;
            }
            var address = Address;
            var port = Port;
            Task.Run(() =>
            {
                var client = new TcpClient();
                bool ok = false;
                try
                {
                    if (!string.IsNullOrWhiteSpace(address) && port > 0 && port <= 65535)
                    {
                        var connect = client.ConnectAsync(address.Trim(), port);
                        ok = connect.Wait(ConnectTimeoutMs) && client.Connected;
                    }
                }
                catch (Exception) { ok = false; }
                lock (_lock)
                {
                    if (attempt != _attempt) { client.Close(); return; } // closed or recreated meanwhile
                    if (ok) { _client = client; _registered = true; }
                    else client.Close();
                }
                Raise(NewLineState, ok ? RegStates.Registered : RegStates.Failed);
            });
        }

        public bool GetLineState()
        {
            lock (_lock) return _registered;
        }

        public void StartDial(string number)
        {
            Raise(NewCallState, GetLineState() && !string.IsNullOrWhiteSpace(number) ? CallStates.InRinging : CallStates.FallDown);
        }

        public void EndDial()
        {
            Raise(NewCallState, CallStates.EndCall);
        }

        /// <summary>Drops the connection; raises NewLineState(Unregistered) when it was registered.</summary>
        public void Close()
        {
            bool was;
            lock (_lock)
            {
                was = _registered;
                _attempt++;
                Drop();
            }
            if (was) Raise(NewLineState, RegStates.Unregistered);
        }

        void Drop()
        {
            _client?.Close();
            _client = null;
            _registered = false;
        }

        /// <summary>Raises on the context SoftPhoneCreate was called on (the UI thread), else right here.</summary>
        void Raise<T>(EventHandler<T> handler, T state)
        {
            if (handler == null) return;
            var context = _context;
            if (context != null) context.Post(_ => handler(this, state), null);
            else handler(this, state);
        }
    }
}
