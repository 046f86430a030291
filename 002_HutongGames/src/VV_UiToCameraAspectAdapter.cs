/*
 * Base component that reads the main camera's aspect ratio and calls one of the abstract adapter
 * methods that subclasses implement. It checks from widest to narrowest and skips ratios whose
 * flag is off.
 */
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.UI;

public abstract class VV_UiToCameraAspectAdapter : MonoBehaviour
{
    [SerializeField] private bool UseOnEnable = false;
    
    [SerializeField] private bool AdaptFor4to3;
    [SerializeField] private bool AdaptFor2to1;
    [SerializeField] private bool AdaptFor3to2;
    [SerializeField] private bool AdaptFor16to9;
    [SerializeField] private bool AdaptFor16to10;
  
    public abstract void AdaptFor16to10Aspect();
    public abstract void AdaptFor16to9Aspect();
    public abstract void AdaptFor4to3Aspect();
    public abstract void AdaptFor3to2Aspect();
    public abstract void AdaptFor2to1Aspect();

    private void Start()
    {
        CheckAspect();
    }

    /// <summary>
    /// OnEnable runs before Start, so with UseOnEnable set the first activation adapts twice.
    /// </summary>
    private void OnEnable()
    {
        if (UseOnEnable)
            CheckAspect();
    }

    private void CheckAspect()
    {
        var aspectValue = Camera.main.aspect;
        // A ratio falls through to the next enabled check. For example, 2.0 with only
        // AdaptFor16to9 set calls AdaptFor16to9Aspect, and the 4:3 branch takes any ratio that no
        // earlier flag claimed.
        if (aspectValue >= 1.9f&&AdaptFor2to1)
            AdaptFor2to1Aspect();
        else if (aspectValue >= 1.7f&&AdaptFor16to9)
            AdaptFor16to9Aspect();
        else if (aspectValue >= 1.6f&&AdaptFor16to10)
            AdaptFor16to10Aspect();
        else if (aspectValue >= 1.49f&&AdaptFor3to2)
            AdaptFor3to2Aspect();
        else if(AdaptFor4to3)
            AdaptFor4to3Aspect();
    }
}
