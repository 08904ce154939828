using UnityEngine;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Represents an animation curve as specified in the animation_curves XML file.
    /// </summary>
	public class CurveRef: EntityRef
	{
	    /// <summary>
	    /// String representation of the curve which gets deserialized back into an AnimationCurve.
	    /// </summary>
		public string curve_data;
        private AnimationCurve _curve;

        /// <summary>
        /// Returns an animation curve.
        /// </summary>
        public AnimationCurve Curve
        {
            // The curve is parsed once on first access and then shared. Callers that edit the
            // returned curve change it for everyone.
            get { return _curve ?? (_curve = GetAnimationCurve()); }
        }

		private AnimationCurve GetAnimationCurve()
		{
			AnimationCurve curve = new AnimationCurve();
			
			// indiv keyframes are seperated by ';'
			string[] individualFrames = curve_data.Split(new char[]{';'});
			foreach(string individualFrame in individualFrames)
			{
				// the time and values are seperated by ','
				string[] values = individualFrame.Split(new char[]{','});
				
				float keyTime = float.Parse(values[0].Trim(), System.Globalization.CultureInfo.InvariantCulture);
				float keyValue = float.Parse(values[1].Trim(), System.Globalization.CultureInfo.InvariantCulture);
				curve.AddKey(new Keyframe(keyTime, keyValue));
			}
			
			return curve;
		}
	}
}
