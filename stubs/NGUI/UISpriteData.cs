// Part of the NGUI stand-in: one sprite of an atlas (name and pixel size; there is no art).
[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int width = 0;
	public int height = 0;
}
