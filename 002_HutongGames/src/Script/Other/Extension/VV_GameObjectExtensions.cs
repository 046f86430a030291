/*
 * Generic extension helpers written for method chaining. ThrowExceptionWhen and Log return the
 * receiver so that calls can continue. When and the first Do return their delegate argument
 * unchanged, and the Do on Func<bool> runs an action when the predicate holds. GetChilds collects
 * the direct children of a transform. The Bind overloads run a callback on the receiver, and all
 * but the Action one skip it when the receiver is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Script.Other.Extension
{
    public static class VV_GameObjectExtensions
    {
        /// <summary>
        /// Throws a plain Exception carrying message when the predicate returns true; otherwise
        /// returns self unchanged.
        /// </summary>
        public static TSelf ThrowExceptionWhen<TSelf>(this TSelf self, Func<TSelf, bool> selfAction, string message)
        {
            if (selfAction(self))
            {
                throw new Exception(message);
            }
            return self;
        }

        public static TSelf Log<TSelf>(this TSelf self, string message)
        {
            // The message is printed directly followed by self's string form, with no separator.
            Debug.Log(message + self);
            return self;
        }




        /// <summary>
        /// self is ignored and func is returned as is, so x.When(() =&gt; n &gt; 0).Do(x, act) runs
        /// act only when n &gt; 0 and then returns x.
        /// </summary>
        public static Func<bool> When<TSelf>(this TSelf self, Func<bool> func) where TSelf : class
        {
            return func;
        }

        public static Func<TSelf> Do<TSelf>(this TSelf self, Func<TSelf> selfAction) where TSelf : class
        {
            return selfAction;
        }


        public static TSelf Do<TSelf>(this Func<bool> prediction, TSelf self, Action selfAction) where TSelf : class
        {
            if (prediction())
            {
                selfAction();
            }

            return self;
        }

        /// <summary>
        /// Only direct children are collected; grandchildren are not included.
        /// </summary>
        public static IList<GameObject> GetChilds(this Transform self)
        {
            var res = new List<GameObject>(5);


            foreach (Transform child in self)
            {
                res.Add(child.gameObject);
            }

            return res;
        }

        #region Other
        /// <summary>
        /// Returns null without calling the action when self is null; otherwise runs it and returns
        /// self.
        /// </summary>
        public static TSelf Bind<TSelf>(this TSelf self, Action<TSelf> selfAction) where TSelf : class
        {

            if (self != null)
            {
                selfAction(self);
            }
            else
            {
                return null;
            }
            return self;
        }
        /// <summary>
        /// Returns the callback's result, or null when self is null.
        /// </summary>
        public static TResult Bind<TSelf, TResult>(this TSelf self, Func<TSelf, TResult> selfAction) where TSelf : class where TResult : class
        {

            if (self != null)
            {
                return selfAction(self);
            }

            return null;
        }


        /// <summary>
        /// Runs the action even when self is null, and returns self either way.
        /// </summary>
        public static TSelf Bind<TSelf>(this TSelf self, Action selfAction) where TSelf : class
        {

            selfAction.Invoke();
            return self;
        }
        /// <summary>
        /// Returns the function's result, or self (which is null here) when self is null.
        /// </summary>
        public static TSelf Bind<TSelf>(this TSelf self, Func<TSelf, TSelf> selFunc) where TSelf : class
        {

            if (self != null)
            {
                return selFunc(self);
            }

            return self;
        }

        /// <summary>
        /// Like the two-type Bind above, but returns the given fallback instead of null when self
        /// is null.
        /// </summary>
        public static TResult Bind<TSelf, TResult>(this TSelf self, TResult result, Func<TSelf, TResult> selFunc) where TSelf : class where TResult : class
        {

            if (self != null)
            {
                return selFunc(self);
            }

            return result;
        }
        #endregion
    }
}
