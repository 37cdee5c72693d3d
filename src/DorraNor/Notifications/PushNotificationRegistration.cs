/*
 * Registers the device for push notifications through a shared instance that hands the work to its
 * own application context.
 */
using System;
using DorraNor.ApplicationModule;

namespace DorraNor.Notifications
{
    public class PushNotificationRegistration
    {
        private static PushNotificationRegistration instance;
        private readonly ApplicationContext applicationContext;

        /// <summary>
        /// Built on first read and reused afterwards; the public constructor still lets callers
        /// create separate instances, each with its own context.
        /// </summary>
        public static PushNotificationRegistration Instance => instance ?? (instance = new PushNotificationRegistration());

        public PushNotificationRegistration()
        {
            applicationContext = new ApplicationContext();
        }

        /// <summary>
        /// Any exception from the context's call reaches the caller.
        /// </summary>
        public async System.Threading.Tasks.Task<string> RegisterDevice()
        {
            return await applicationContext.RegisterDeviceToAzureNH();
        }
    }
}
