/*
 * Implements the crash-report provider: the constructor keeps the application version, and Start
 * passes it, a fixed project id and the current user id to CrashReporting.Init.
 */
using Assets.Scripts.Framework.Services;
using UnityEngine;

namespace Assets.Scripts.Framework.CPReporting
{
    public class UnityGamePerf : CrashReport, Provider
    {
        private string ApplicationVersion;

        public UnityGamePerf(string appVersion)
        {
            this.ApplicationVersion = appVersion;
        }

        private static readonly string UPID = "YOUR_UNITY_PROJECT_ID";

        public void Awake()
        {
        }

        public void Start()
        {
            // Runs in Start, so the user service must already be reachable through the service
            // locator.
            var userId = ServiceLocator.GetUserService().GetUserID();
            UnityEngine.CrashLog.CrashReporting.Init(UPID, ApplicationVersion, userId);
        }

        public void Destroy()
        {
        }
    }
}
