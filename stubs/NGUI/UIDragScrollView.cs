// Part of the NGUI stand-in: put on an item so that dragging it drags the scroll view it names.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}
