/*
 * Shows or hides a badge object and labels it "x" plus a parameter, rewriting the label only when
 * the parameter text changes.
 */
using UnityEngine;

public class FreeAdvertiseButton : MonoBehaviour
{
	public	GameObject				advertiseObject;
	public  LabelLocalization 		label;
	private string					_parameter = string.Empty;

    public FreeAdvertiseButton()
        : base()
    { }

    public void Start()
    {
        // Before any Activate call the parameter is empty, so the label reads just "x".
        label.nonLocalizedText = "x" + _parameter;
    }

	public void Deactivate()
	{
		if (advertiseObject.activeSelf)
		{
			advertiseObject.SetActive(false);
		}
	}
	
	public void Activate(bool active, string parameter)
	{
		if (!active)
		{
			Deactivate();
		}
		else
		{
			if (!advertiseObject.activeSelf)
			{
				advertiseObject.SetActive(true);
			}
			if (!parameter.Equals(_parameter))
			{
				_parameter = parameter;
				label.nonLocalizedText = "x" + _parameter;
			}
		}
	}	
}
