/*
 * A level-up dialog variant that shows an animated object on its own layer, with optional
 * post-processing through the dialog's camera. Init, called from the inherited Create, moves the
 * object to the named layer and hides the blur parent's Shadow. DestroyContent shows the Shadow
 * again before the base teardown. Start prefixes the new-level label, attaches the post-process
 * manager to the dialog camera when the post FX quality allows it, then plays the animation and
 * sound.
 */
using System.Collections;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class LevelUpWithAnimatedObjectDialog : LevelUpDialog
	{
        public GameObject animatedObject;
        public string layerName;
        public PostProcessConfiguration postProcessConfiguration;
        public PostProcessConfiguration sharedConfigurationPreset;

        private ModalDialogsParentWithBlur _parent;

        protected override IEnumerator Start()
        {
        	// Built from the label's current text, which Create already set to the new level
        	// number.
        	LevelNewLabel.nonLocalizedText = Zenmetor.Localization.Strings.GetString("LID_LEVEL") + " " + LevelNewLabel.label.text;
            
            var quality = Env.qualitySettings.Quality.currentQuality.postFX;
            bool fxEnabled = !(quality == GraphicsQuality.PostProcessQuality.None);
            if (fxEnabled)
			{
                // Post-processing is set up only when the manager, the configuration and the
                // preset all exist and the dialog has a child Camera. Otherwise it is skipped and
                // the gameplay camera stays active.
                var manager = FindObjectOfType<PostProcessManager>();
                if (manager != null && postProcessConfiguration != null && sharedConfigurationPreset != null)
		        {
		            var cam = GetComponentInChildren<Camera>();
		            if (cam != null)
		            {
		                manager.transform.parent = cam.transform;
		                postProcessConfiguration.SharedConfiguration = sharedConfigurationPreset;
		                var instance = Instantiate(postProcessConfiguration.gameObject) as GameObject;
		                var configuration = instance.GetComponent<PostProcessConfiguration>();

		                // A depth one above the dialog camera makes the manager's camera render
		                // after it.
		                manager.camera.depth = cam.depth + 1f;
		                manager.AttachCameraToPostProcess(cam);
		                manager.defaultConfiguration = configuration;
		                manager.CurrentConfiguration = configuration;
		                manager.enabled = true;

		                GameplayController.PlayerController.PlayerCameraController.Camera.gameObject.SetActive(false);
		            }
		        }
			}
	        yield return new WaitForEndOfFrame();

	        LevelUpAnimation.collectedAnimations.GetLongest().onFinish = 
	            () => RewardsBlock.SetActive(true);

	        // The animation starts paused and resumes only after the next end-of-frame wait.
	        LevelUpAnimation.Play();
	        LevelUpAnimation.Pause();

	        yield return new WaitForEndOfFrame();
	        
	        LevelUpAnimation.Resume();
	        if (!string.IsNullOrEmpty(levelUpSoundId))
	        {
	            // Unlike the base class, this does not pause the sound system. Any EmotionMusic
	            // object is destroyed before the effect plays.
	            var musicObject = FindObjectOfType<EmotionMusic>();
	            if (musicObject != null) Destroy(musicObject);
	            
	            using(var effect = Zenmetor.SoundManager.SoundManager.Instance.GetEffect(levelUpSoundId)) effect.Play();
	        }
		}

        public override void Init()
        {
            base.Init();
            Utils.SetObjectLayer(animatedObject, LayerMask.NameToLayer(layerName));
            _parent = FindObjectOfType<ModalDialogsParentWithBlur>();
            SetParent(false);
        }

        public override void DestroyContent()
        {
            SetParent(true);
            base.DestroyContent();
        }

        private void SetParent(bool enabled)
        {
            if (_parent != null)
                _parent.Shadow.SetActive(enabled);
        }

	}
}
