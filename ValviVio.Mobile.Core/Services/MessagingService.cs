/*
 * Forwards sending, subscribing and unsubscribing to Xamarin.Forms MessagingCenter, where a
 * subscription is matched by subscriber, sender type and message string.
 */
using ValviVio.Mobile.Services.Services;
using System;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Services
{
    public class MessagingService: IMessagingService
    {
        public void Send<TSender>(TSender sender, string message) where TSender : class
        {
            MessagingCenter.Send(sender, message);
        }

        /// <summary>
        /// When source is given, MessagingCenter runs the callback only for messages sent by that
        /// object.
        /// </summary>
        public void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
        {
            MessagingCenter.Subscribe<TSender>(subscriber, message, callback, source);
        }

        /// <summary>
        /// Removes the subscription only when TSender and message match those given to Subscribe.
        /// </summary>
        public void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
        {
            MessagingCenter.Unsubscribe<TSender>(subscriber, message);
        }
    }
}
