/*
 * Supplies MgCommonUtils.GetAppsDevUri() as the target that BaseOpenUrlButton opens on tap.
 */
using UnityEngine;
using FullInspector;

public class DevPageButton : BaseOpenUrlButton
{
    public override string GetUri()
    {
        return MgCommonUtils.GetAppsDevUri();
    }
}
