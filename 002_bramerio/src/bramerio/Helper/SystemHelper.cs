/*
 * Finds Windows services whose names start with a given text, ignoring case, using
 * ServiceController. One method reports whether any matching service is running; the other asks
 * the first running match to stop. Any exception while listing or stopping the services is
 * swallowed, so callers only see false or nothing happening.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.ServiceProcess;
using System.Windows;

namespace bramerio
{
    public static class SystemHelper
    {
        public static bool CheckServiceIsStart(string name)
        {
            try
            {
                ServiceController[] allServices = ServiceController.GetServices();
                for (int i = 0; i < allServices.Length; i++)
                {
                    // Prefix match, so "abc" also matches "abcdef". A matching service that is not
                    // running does not end the loop, so any later running match still returns
                    // true.
                    if (allServices[i].ServiceName.ToLower().StartsWith(name.ToLower()))
                    {
                        if (allServices[i].Status == ServiceControllerStatus.Running)
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {

            }
            return false;
        }
        public static void StopService(string name)
        {
            try
            {
                ServiceController[] allServices = ServiceController.GetServices();
                for (int i = 0; i < allServices.Length; i++)
                {
                    if (allServices[i].ServiceName.ToLower().StartsWith(name.ToLower()))
                    {
                        if (allServices[i].Status == ServiceControllerStatus.Running)
                        {
                            // Stop only sends the stop request and does not wait for the Stopped
                            // state. Returning here leaves any other running matches untouched.
                            allServices[i].Stop();
                            return;
                        }
                    }
                }
            }
            catch
            {

            }
        }
    }
}
