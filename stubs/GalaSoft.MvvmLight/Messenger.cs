// Stand-in for MvvmLight's Messenger: recipients register an action for a message type and a token;
// a message sent with a token reaches the actions registered for that type and token.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalaSoft.MvvmLight.Messaging
{
    public class Messenger
    {
        private class Registration
        {
            public object Recipient;
            public Type MessageType;
            public object Token;
            public Delegate Action;
        }

        private static readonly object _lock = new object();
        private static Messenger _default;
        private readonly List<Registration> _registrations = new List<Registration>();

        public static Messenger Default
        {
            get
            {
                lock (_lock)
                {
                    return _default ?? (_default = new Messenger());
                }
            }
        }

        public void Register<TMessage>(object recipient, object token, Action<TMessage> action)
        {
            lock (_registrations)
            {
                _registrations.Add(new Registration { Recipient = recipient, MessageType = typeof(TMessage), Token = token, Action = action });
            }
        }

        public void Send<TMessage>(TMessage message, object token)
        {
            List<Registration> targets;
            lock (_registrations)
            {
                targets = _registrations.Where(r => r.MessageType == typeof(TMessage) && Equals(r.Token, token)).ToList();
            }
            foreach (var registration in targets)
            {
                ((Action<TMessage>)registration.Action)(message);
            }
        }

        public void Unregister(object recipient)
        {
            lock (_registrations)
            {
                _registrations.RemoveAll(r => ReferenceEquals(r.Recipient, recipient));
            }
        }
    }
}
