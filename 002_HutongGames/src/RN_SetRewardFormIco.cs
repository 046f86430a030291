/*
 * Shows the game picked for reward by cloning the GameObject held in the global FSM variable
 * Total/GameForReward under a parent transform. The clone is positioned and flattened. Its label
 * text is copied into _Plate, its own plate is hidden when it has one, and its animation is set to
 * the last frame. Finally, this object's layer is applied to everything beneath it.
 */
using HutongGames.PlayMaker;
using Script.Other.Extension;
using UnityEngine;

#pragma warning disable 649
public class RN_SetRewardFormIco : MonoBehaviour
{
    #region Variables
    public Material material;

    [SerializeField]
    private VV_Plate _Plate;
    private bool _HidePlate;

    [SerializeField]
    private Transform ParrentForGameIcon;

    #endregion
    
    private void Start()
    {
        int choosedGameNumer = FsmVariables.GlobalVariables.GetFsmInt("Total/RewardedGame").Value;

        // With no parent assigned, or a rewarded game number below 15, the first child of this
        // object becomes the parent.
        if (!ParrentForGameIcon || choosedGameNumer < 15)
        {
            ParrentForGameIcon = transform.GetChild(0);
        }

        GameObject Reward = FsmVariables.GlobalVariables.GetFsmGameObject("Total/GameForReward").Value;

        GameObject LevelIcon = null; 

        GameObject gameIconEndScene = Instantiate(Reward, ParrentForGameIcon);

        gameIconEndScene.transform.localPosition = new Vector3(0, 10, 8.9f);
        // A z scale of 0.001 flattens the clone along its depth.
        gameIconEndScene.transform.localScale = new Vector3(1, 1, 0.001f);

        // The clone must have at least one child, or GetChild(0) throws.
        if (gameIconEndScene.transform.GetChild(0).gameObject.GetComponent<VV_Plate>() != null)
        {
            _HidePlate = true;
            LevelIcon = gameIconEndScene.transform.GetChild(0).gameObject;
        }

        // Without a plate on the clone, the icon is found in a parallel hierarchy beside the
        // original. The path is the great-grandparent's fourth child, then the child at the index
        // of Reward's parent, then the child at Reward's own index. Example: Reward at index 2
        // under a parent at index 5 gives GetChild(3).GetChild(5).GetChild(2).
        if (LevelIcon == null)
        {
            LevelIcon = Reward.transform.parent.parent.parent.GetChild(3)
                .GetChild(Reward.transform.parent.GetSiblingIndex())
                .GetChild(Reward.transform.GetSiblingIndex()).gameObject;
        }

        if (_Plate != null)
        {
            // Looks up LevelIcon's VV_Plate and copies its text into _Plate.
            LevelIcon
                .Bind(plate => plate.GetComponent<VV_Plate>())
                .Bind(plate => _Plate.SetText(plate.GetText()));
                
        }

        if (_HidePlate)
        {
            gameIconEndScene.transform.GetChild(0).gameObject.SetActive(false);
        }

        ResetAnimation(gameIconEndScene);
        // The clone is included when its parent lies under this object, as the default first child
        // does.
        SetLayerRecoursive(gameObject, gameObject.layer);
    }

    /// <summary>
    /// The parameter hides the inherited gameObject, so the method works on the clone passed in.
    /// Each state is moved to its end time and sampled so the final pose shows, then played.
    /// </summary>
    private void ResetAnimation(GameObject gameObject)
    {
        Animation gameIconEndSceneAnimation = gameObject.GetComponent<Animation>();
        if (gameIconEndSceneAnimation == null)
        {
            return;
        }
        
        foreach (AnimationState animationState in gameIconEndSceneAnimation)
        {
            string name = animationState.name;
            gameIconEndSceneAnimation[name].time = gameIconEndSceneAnimation[name].length;
            gameIconEndSceneAnimation[name].enabled = true;
            gameIconEndSceneAnimation.Sample();
            gameIconEndSceneAnimation[name].enabled = false;
            gameIconEndSceneAnimation.Play(name);
        }
    }

    /// <summary>
    /// Reparents the listed transforms back under textIco, then empties the list.
    /// </summary>
    private void ParentsReturn(System.Collections.Generic.List<Transform> orphans, GameObject textIco)
    {
        foreach (var orphan in orphans)
        {
            orphan.SetParent(textIco.transform);
        }
        orphans.Clear();
        orphans.TrimExcess();
    }

    /// <summary>
    /// Moves each child of textIco under this object's first child and returns the moved children.
    /// textIco's local position ends up equal to the last moved child's.
    /// </summary>
    private System.Collections.Generic.List<Transform> UnparentTextIcon(GameObject textIco)
    {
        System.Collections.Generic.List<Transform> orphans = new System.Collections.Generic.List<Transform>();

        foreach (Transform child in textIco.transform)
        {
            child.SetParent(transform.GetChild(0));
            orphans.Add(child);
            textIco.transform.localPosition = child.localPosition;
        }
        return orphans;
    }

    /// <summary>
    /// Sets the layer on obj and then, depth-first, on every descendant.
    /// </summary>
    private void SetLayerRecoursive(GameObject obj, int layer)
    {
        obj.layer = layer;
        foreach (Transform child in obj.transform)
            SetLayerRecoursive(child.gameObject, layer);
    }
}
