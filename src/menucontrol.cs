/*
 * Each frame, the configured menu key or Escape toggles the menu unless a dialog box is open.
 */
using System;
using UnityEngine;

[System.Serializable]
public class MenuControl : MonoBehaviour
{
    public MainMenu myMenu;
    public DialogBox myDialog;

    public virtual void Update()
    {
        if ((Input.GetKeyDown(SettingsInfo.menuKey.code) || Input.GetKeyDown(KeyCode.Escape)))
            if (!myDialog.enabled) myMenu.ToggleMenu();
    }
}
