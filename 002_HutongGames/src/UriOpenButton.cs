/*
 * Opens a URI chosen per platform from an inspector map, falling back to defaultUri, through
 * BaseOpenUrlButton's tap and analytics flow.
 */
using System;
using UnityEngine;
using FullInspector;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class UriOpenButton : BaseOpenUrlButton
{
    #region Settings
    [InspectorCategory("Action")]
    [InspectorOrder(1.0f)]
    [InspectorMargin(12)]
    public string defaultUri;

    [InspectorCategory("Action")]
    [InspectorOrder(2.0f)]
    [ShowInInspector]
    public Dictionary<CyreDorPlatform, string> uri
    {
        // The getter replaces a null or empty map with ios and android entries that both hold
        // defaultUri's value at that moment; later changes to defaultUri do not update those
        // entries.
        get {
            if (_uri == null)
            {
                _uri = new Dictionary<CyreDorPlatform, string>();
            }
            if (_uri.Count < 1)
            {
                _uri = new Dictionary<CyreDorPlatform, string>
                {
                    { CyreDorPlatform.ios, defaultUri },
                    { CyreDorPlatform.android, defaultUri }
                };
            }
            return _uri;
        }

        private set { _uri = value; }
    }
    [InspectorHidePrimary]
    [SerializeField]
    private Dictionary<CyreDorPlatform, string> _uri;
    #endregion

    #region Actions Private
    public override string GetUri()
    {
        // Looks up MgUnityHelper.platform with defaultUri passed as the second argument to
        // SafeGet; an empty result makes BaseOpenUrlButton's DoTouch do nothing.
        return uri.SafeGet(MgUnityHelper.platform, defaultUri);
    }
    #endregion
}
