using UnityEngine;
using Zenmetor.ContractKiller3.AI.Humanoid;

namespace Zenmetor.CharacterActor
{
	/// <summary>
	/// Carries the humanoid model of a unit on its game object and drives it every frame.
	/// </summary>
	public class HumanoidModelMB : MonoBehaviour
	{
		HumanoidModel _model;

		public IHumanoidModel HumanoidModel
		{
			get
			{
				if (_model == null)
					_model = new HumanoidModel(transform);
				return _model;
			}
		}

		void Update()
		{
			if (_model != null)
				_model.Tick(Time.deltaTime);
		}
	}
}
