/*
 * Reports the trial as never expired: the check only logs a message and returns false, without
 * consulting TrialPeriod.
 */
using Resto.Front.Api.ETimsFiscalPlugin.Extension;
using Resto.Front.Api.ETimsFiscalPlugin.Service.Project;

namespace Resto.Front.Api.ETimsFiscalPlugin.Service.Project.Validators
{
    internal static class LicenseValidator
    {
        internal static bool IsTrialVersionExpired()
        {
            PluginContext.Log.DebugInfo("Prod version. No check for trial");

            return false;
        }
    }
}
