/*
 * A connector sprite between two tree nodes, placed at their midpoint, rotated to face from the
 * first node to the second and stretched to their distance. Its state picks between the normal
 * sprite, the locked sprite and a lock icon.
 */
namespace Zenmetor.ContractKiller3
{
  using UnityEngine;

  public class TreeArrow : MonoBehaviour
  {
    public int AdditionalWidth;
    public UISprite Sprite;
    public UISprite LockedSprite;
    public GameObject LockIcon;

    /// <summary>
    /// Vector2.Angle returns 0 to 180, so the sign is set from the y order. E.g. p1 (0,0), p2
    /// (0,-100), gap 20 and AdditionalWidth 0 give angle -90 and width 80.
    /// </summary>
    public void SetPosition(Vector2 p1, Vector2 p2, int gap)
    {
      var midPoint = (Vector3)((p1 + p2) / 2);
      var angle = Vector2.Angle(Vector2.right, p2 - p1);
      if (p2.y < p1.y)
      {
        angle = -angle;
      }
      var width = Mathf.FloorToInt(Vector2.Distance(p1, p2)) - gap + AdditionalWidth;
      this.SetPosition(midPoint, angle, width);
    }
    public void SetPosition(Vector3 pos, float angle, int width)
    {
      transform.localPosition = pos;
      transform.localRotation = Quaternion.Euler(0,0,angle);
      var oldWidth = Sprite.width;
      Sprite.width = width;

      // if locked sprite exist, set its size as oldSize + (width - oldSize)
      if (LockedSprite != null)
      {
        oldWidth = LockedSprite.width;
        LockedSprite.width = width - oldWidth + LockedSprite.width;
      }
    }

    /// <summary>
    /// LOCKED shows the locked sprite and the icon, AVAILABLE shows the locked sprite without the
    /// icon, and EARNED shows the normal sprite.
    /// </summary>
    public void SetState(TreeNodePlateState state)
    {
      switch(state)
      {
        case TreeNodePlateState.LOCKED:
          SetLocked(true);
          SetLockIcon(true);
          break;
        case TreeNodePlateState.AVAILABLE:
          SetLocked(true);
          SetLockIcon(false);
          break;
        case TreeNodePlateState.EARNED:
          SetLocked(false);
          SetLockIcon(false);
          break;
      }
    }

    /// <summary>
    /// Without a LockedSprite, the normal sprite stays as it is.
    /// </summary>
    private void SetLocked(bool locked)
    {
      if (LockedSprite != null)
      {
        Sprite.gameObject.SetActive(!locked);
        LockedSprite.gameObject.SetActive(locked);
      }
    }

    private void SetLockIcon(bool locked)
    {
      if (LockIcon != null)
      {
        LockIcon.SetActive(locked);
        if (locked)
        {
          // The icon's world rotation is reset so it stays upright while the arrow is rotated.
          LockIcon.transform.rotation = Quaternion.identity;
        }
      }
    }
  }
}
