/*
 * Messaging contract keyed by sender type and a message string. Unsubscribe takes the same pair,
 * and Subscribe's optional source defaults to null.
 */
using System;

namespace ValviVio.Mobile.Services.Services
{
    public interface IMessagingService
    {
        void Send<TSender>(TSender sender, string message) where TSender : class;

        void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class;

        void Unsubscribe<TSender>(object subscriber, string message) where TSender : class;
    }
}
