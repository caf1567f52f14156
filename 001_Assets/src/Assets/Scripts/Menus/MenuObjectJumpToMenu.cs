/*
 * Activating this menu entry deselects it and passes selection to the MenuObject on selectedFirst.
 */
using UnityEngine;

public class MenuObjectJumpToMenu : MenuObject
{
    public GameObject selectedFirst;
    public Vector3 jumpPosition;

    protected override void Activate()
    {
        selected = false;
        selectedFirst.GetComponent<MenuObject>().Select(null);
    }
}
