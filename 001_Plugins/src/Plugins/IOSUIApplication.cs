/*
 * Provides one shared object for app-level calls: badge number, local notifications, URL opening
 * and application state. Callers reach it only through Instance because the constructor is
 * private. Its action methods do nothing here, and its queries return fixed values.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace Plugins
{
    public class IOSUIApplication
    {
        private IOSUIApplication()
        {
        }

        /// <summary>
        /// Built during static initialization, so Instance is never null.
        /// </summary>
        private static IOSUIApplication instance = new IOSUIApplication ();

        public static IOSUIApplication Instance
        {
            get
            {
                return instance;
            }
        }

        public void SetApplicationIconBadgeNumber (int applicationIconBadgeNumber)
        {
        }

        public void CancelAllLocalNotifications ()
        {
        }

        public void ScheduleLocalNotification (string userInfoJson, string alertBody, float afterSeconds, int applicationIconBadgeNumber = 0)
        {
        }

        public void PrintLocalNotifications ()
        {
        }

        public bool IsApplicationStateInactive()
        {
            return false;
        }

        public bool CanOpenUrl (string url)
        {
            return false;
        }

        public void OpenUrl (string url)
        {
        }

        public void CancelLocalNotification (string userInfoKey, string userInfoValue)
        {
        }

        /// <summary>
        /// An empty JSON array string, which parses to an empty list.
        /// </summary>
        public string GetActiveLocalNotificationsUserInfoValues (string userInfoKey)
        {
            return "[]";
        }
    }
}
