/*
 * Declares an empty MonoBehaviour that has no fields or behaviour.
 */
using UnityEngine;

namespace RENNOVIA.SVGTools
{
    public class MeshHandler : MonoBehaviour
    {
    }
}
