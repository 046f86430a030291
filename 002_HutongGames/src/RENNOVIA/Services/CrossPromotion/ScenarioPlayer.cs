// The maker's scenario player (the promo animation scenarios): once enabled it runs its script line by line on the
// objects it lists, then deactivates its own object, which is how a running copy tells that it has finished.
// Script lines: "*anim <clip> &object=<index>" plays the clip of that object's Animation and waits for its end;
// "*wait <seconds>" waits. Other lines are ignored.
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
	public class ScenarioPlayer : MonoBehaviour
	{
		[Serializable]
		public class SourceCode
		{
			public UnityEngine.Object[] objects = new UnityEngine.Object[0];
			public string[] lines = new string[0];
		}

		public SourceCode source_code = new SourceCode();

		private void OnEnable()
		{
			StartCoroutine(Run());
		}

		private IEnumerator Run()
		{
			foreach (string line in source_code.lines ?? new string[0])
			{
				string[] elements = TextWithFields.ParseElements(line);
				if (elements.Length < 2)
				{
					continue;
				}

				if (elements[0] == "*wait")
				{
					float seconds;
					if (float.TryParse(elements[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
					{
						yield return new WaitForSeconds(seconds);
					}
				}
				else if (elements[0] == "*anim")
				{
					string clip = elements[1];
					Animation animation = GetAnimation(elements);
					if (animation != null && animation.GetClip(clip) != null && animation.Play(clip))
					{
						yield return new WaitWhile(() => animation != null && animation.IsPlaying(clip));
					}
				}
			}
			gameObject.SetActive(false);
		}

		private Animation GetAnimation(string[] elements)
		{
			foreach (string element in elements)
			{
				if (!TextWithFields.IsTag(element, "&object="))
				{
					continue;
				}
				string data = element;
				TextWithFields.TagAndData(ref data);
				int index;
				if (int.TryParse(data, out index) && source_code.objects != null && index >= 0 && index < source_code.objects.Length)
				{
					GameObject target = source_code.objects[index] as GameObject;
					return target != null ? target.GetComponent<Animation>() : null;
				}
			}
			return null;
		}
	}
}
