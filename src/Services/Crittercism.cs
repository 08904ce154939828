/*
 * Forwards crash-reporting calls to the Crittercism SDK, but only after the environment enables
 * it. UpdateState performs a one-time initialization with the app id, build tag and environment
 * id. Until then, user id and breadcrumb calls do nothing and GetAppId returns "disabled".
 * Breadcrumbs can also be switched off by a flag read from reference data each time Env raises
 * referenceAssigned, a subscription held between StartUp and ShutDown.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Crittercism;
using Zenmetor.UnityBuildSystem;

namespace Services
{
    public class Crittercism : Service
    {
        private const string REF_KEY_CRITTERCISM_BREADCRUMBS_THROTTLE = "crittercism_breadcrumbs_throttle";

        private bool _inited;
        private string _appId;
        private bool _breadcrumbsThrottled;

        public Crittercism()
        {
            
        }

        public void UpdateState(DCPGetEnvironment.Result result)
        {
            // After the first initialization, later results are ignored, even one that disables
            // the service or carries another app id.
            if(!_inited && result.environmentState.crittercismEnabled)
            {
                _inited = true;
                _appId = result.environmentState.crittercismAppId;

                Zenmetor.Crittercism.Crittercism.Init(_appId);
                Zenmetor.Crittercism.Crittercism.SetValue(BuildInfo.buildTag, "BuildType");
                Zenmetor.Crittercism.Crittercism.SetValue(result.environmentState.envId, "Environment");
                LeaveBreadcrumb("crittercism_inited");
            }
        }

        public void SetZenmetorOnUserId(string userId)
        {
            if (_inited)
            {
                Zenmetor.Crittercism.Crittercism.SetUsername(userId);
            }
        }

        public override void StartUp()
        {
            base.StartUp();
            Env.referenceAssigned += SetBreadcrumbsTrottle;
        }

        public override void ShutDown()
        {
            base.ShutDown();
            Env.referenceAssigned -= SetBreadcrumbsTrottle;
        }
        
        public override void OnApplicationPause(bool pause)
        {
	        base.OnApplicationPause(pause);

	        LeaveBreadcrumb(pause ? "suspend" : "resume");
        }

        public string GetAppId()
        {
            return _inited ? _appId : "disabled";
        }

        public void LeaveBreadcrumb(string bc)
        {
            if (!_breadcrumbsThrottled && _inited)
            {
                Zenmetor.Crittercism.Crittercism.LeaveBreadcrumb(bc);
            }
        }

        private void SetBreadcrumbsTrottle()
        {
            // false is passed as the default value for the throttle key.
            _breadcrumbsThrottled = RefUtils.GetBoolOrDefault(Env.play.reference, REF_KEY_CRITTERCISM_BREADCRUMBS_THROTTLE,
                false);
        }
    }
}
