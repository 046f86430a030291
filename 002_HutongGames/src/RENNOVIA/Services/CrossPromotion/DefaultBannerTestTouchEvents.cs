/*
 * Start stores the AppState singleton in a local variable and does nothing else.
 */
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    public class DefaultBannerTestTouchEvents : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            AppState appState = GlobalSingletonBehaviour<AppState>.instance;
        }
    }
}
