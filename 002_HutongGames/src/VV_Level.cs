/*
 * Drives one level button's lock icon, reward icon and clickable collider from a LevelStatus
 * value. Assigning LevelStatus switches the icons first and then stores the value.
 * DefaultStateAfterPurchasing and PlayAnimation return this so calls can be chained. Awake caches
 * the clip length, so Animation and its clip must be assigned.
 */
using HutongGames.PlayMaker.Actions;
using HutongGames.PlayMaker.Actions.Level;
using UnityEngine;

#pragma warning disable 649
public class VV_Level : MonoBehaviour
{
    #region SerializedVariables

    [SerializeField]
    private GameObject Lock;

    [SerializeField]
    private GameObject Reward;

    [SerializeField]
    private Collider LevelCollider;

    [SerializeField]
    private string PackName;

    [SerializeField]
    private LevelStatus DefaultState;

    [SerializeField]
    private Animation Animation;

    #endregion

    #region PrivateVariables

    /// <summary>
    /// This backing field is written only by the LevelStatus setter.
    /// </summary>
    private LevelStatus levelStatus;
    private bool _canAnimate = true;

    #endregion

    #region Properties

    public float AnimationLength { get; set; }
    public bool CanAnimate
    {
        set { _canAnimate = value; }
        get { return _canAnimate; }
    }
    public bool IsPlaying
    {
        get { return Animation.isPlaying; }
    }

    public LevelStatus LevelStatus
    {
        set
        {
            SwithcIcons(ref value);
            levelStatus = value;
        }
        get { return levelStatus; }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Values other than the three handled leave the icons untouched. Each state method skips any
    /// reference that is not assigned.
    /// </summary>
    private void SwithcIcons(ref LevelStatus value)
    {
        switch (value)
        {
            case LevelStatus.Normal:
                {
                    SetNormalState();
                    break;
                }
            case LevelStatus.Reward:
                {
                    SetRewardState();
                    break;
                }
            case LevelStatus.Locked:
                {
                    SetLockedState();
                    break;
                }
        }
    }

    private void SetLockedState()
    {
        if(Lock)
            Lock.SetActive(true);
        if (LevelCollider)
            LevelCollider.gameObject.SetActive(false);
        if (Reward)
            Reward.SetActive(false);
    }
    /// <summary>
    /// Unlike the other two states, this one leaves the collider object as it was.
    /// </summary>
    private void SetRewardState()
    {
        if (Lock)
            Lock.SetActive(false);
        if (Reward)
            Reward.SetActive(true);
    }
    private void SetNormalState()
    {
        if (Lock)
            Lock.SetActive(false);
        if (LevelCollider)
            LevelCollider.gameObject.SetActive(true);
        if (Reward)
            Reward.SetActive(false);
    }

    /// <summary>
    /// A matching pack name shows the normal icons without going through the setter, so levelStatus
    /// keeps its old value. Any other pack resets to DefaultState through the setter.
    /// </summary>
    public VV_Level DefaultStateAfterPurchasing(string packName)
    {
        if (packName == PackName)
        {
            SetNormalState();
            return this;
        }
        
        LevelStatus = DefaultState;
        return this;
    }

    public VV_Level PlayAnimation()
    {
        Animation.Play();
        return this;
    }

    public GameObject LevelButton()
    {
        return LevelCollider.gameObject;
    }

    #endregion

    #region MonoCallBacks

    private void Awake()
    {
        AnimationLength = Animation.clip.length;
    }

    /// <summary>
    /// Once the destroy has taken effect, the if (Lock) checks in the state methods skip the lock.
    /// </summary>
    public void DestroyLock()
    {
        Destroy(Lock);
    }

    #endregion
}
