/*
 * Resolves the owner's position in VV_RewardOrLockChecker.Levels by matching each level's button.
 * The result is stored in Index and in PlayerPrefs "Total/GameSiblingIndex", which RN_ShowInterAds
 * reads to pick the per-level interstitial flag.
 */
using System;
using System.Linq;
using Assets.Scripts.Ads.Other;
using Script.Other.Extension;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("V.V.V")]
    public class GetIndexOfGame : FsmStateAction
    {
        public FsmInt Index;

        [RequiredField] public FsmOwnerDefault gameObject;

        public override void Reset()
        {
            gameObject = null;
            
        }

        public override void OnEnter()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            // An object tagged "Reward" sits under its level button, so its parent is matched
            // instead.
            if (go.tag == "Reward")
            {
                go = go.transform.parent.gameObject;
            }

            // With no match, FirstOrDefault yields null and IndexOf returns -1, unless the list
            // holds a null entry. That -1 is the value the ThrowExceptionWhen predicate tests for.
            Index.Value =
                VV_RewardOrLockChecker.instance.Levels.IndexOf(VV_RewardOrLockChecker.instance.Levels.FirstOrDefault(l => l.LevelButton() == go)).
                ThrowExceptionWhen(index => index == -1, "Cant find index of game")
                .Log("Index of game is ");
            
            PlayerPrefs.SetInt("Total/GameSiblingIndex", Index.Value);
            Finish();
        }
    }
}
