/*
 * Component that, from Awake, runs an endless coroutine playing one level's animation at a time,
 * chosen at random from the level list of the VV_RewardOrLockChecker singleton. Recently animated
 * levels are kept in a queue and have CanAnimate set to false until they leave it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Ads.Other;
using UnityEngine;
using Random = UnityEngine.Random;

namespace HutongGames.PlayMaker.Actions
{
    public class VV_StartRandomAnimation : MonoBehaviour
    {
        private List<VV_Level> Levels;
        private VV_Level CurrentAnimatedLevel;

        [SerializeField] private float DelayDecrement = 0.5f;

        private Queue<int> LastAnimatedIconsIndex = new Queue<int>(5);


        private void Awake()
        {
            Levels = GlobalSingletonBehaviour<VV_RewardOrLockChecker>.instance.Levels;
            StartCoroutine(StartAnimation());
        }

        public IEnumerator StartAnimation()
        {
            while (true)
            {
                // Each wait is the current level's animation length minus DelayDecrement, so the
                // next animation starts that much before the previous one ends. Before any pick,
                // the wait is negative.
                var delay = CurrentAnimatedLevel != null ? CurrentAnimatedLevel.AnimationLength : 0;
                yield return new WaitForSeconds(delay- DelayDecrement);
                Animate();
            }
        }

        private void Animate()
        {
            var randomChoosen = Random.Range(0, Levels.Count);
            
            // If every level index is already in the queue, the oldest one is released first so
            // that the loop below can always find a free index.
            while (LastAnimatedIconsIndex.Count > 0 && LastAnimatedIconsIndex.Count >= Levels.Count)
            {
                Levels[LastAnimatedIconsIndex.Dequeue()].CanAnimate = true;
            }

            while (LastAnimatedIconsIndex.Contains(randomChoosen))
            {
                randomChoosen = Random.Range(0, Levels.Count);
            }

            if (!LastAnimatedIconsIndex.Contains(randomChoosen))
            {
                // The queue holds at most 10 indices; the 5 given to its constructor is only the
                // initial capacity.
                AddToQueueWithLimit(LastAnimatedIconsIndex, randomChoosen, 10);

                CurrentAnimatedLevel = Levels[randomChoosen];
                CurrentAnimatedLevel.PlayAnimation();
            }
        }

        /// <summary>
        /// At the limit, the oldest index is dequeued and its level re-enabled before the new one
        /// is added. For example, with 12 levels the 11th pick releases the first.
        /// </summary>
        private void AddToQueueWithLimit(Queue<int> ints, int value, int limit = 10)
        {
            if (ints.Count < limit)
            {
                ints.Enqueue(value);
                Levels[value].CanAnimate = false;
            }
            else if (ints.Count >= limit)
            {
                Levels[ints.Dequeue()].CanAnimate = true;
                ints.Enqueue(value);
                Levels[value].CanAnimate = false;
            }
        }
    }
}
