/*
 * Supplies AppSettings' ui.uriHome as the address BaseOpenUrlButton opens on tap; an empty setting
 * makes taps do nothing.
 */
using UnityEngine;
using FullInspector;

public class UrlHomeButton : BaseOpenUrlButton
{
    public override string GetUri()
    {
        return AppSettings.instance.ui.uriHome;
    }
}
