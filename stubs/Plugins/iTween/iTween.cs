// Stand-in for iTween and PlayMaker's iTweenFSMEvents: the component types that DK_HelpHandControl looks for and destroys on the copies it makes; no first-commit code starts a tween, so they hold nothing.
using UnityEngine;

public class iTween : MonoBehaviour
{
}

public class iTweenFSMEvents : MonoBehaviour
{
}
