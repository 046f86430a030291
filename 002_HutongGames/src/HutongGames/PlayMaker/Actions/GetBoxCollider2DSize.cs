/*
 * A PlayMaker action that reads the size of a BoxCollider2D on a chosen object, optionally
 * multiplied by the object's local scale. It writes the result to up to three variables: the full
 * vector, its x part and its y part. It runs once on entering the state and always finishes. It
 * stores nothing when the object or the collider is absent.
 */
using UnityEngine;
 
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("FF2_Velverel")]
	public class GetBoxCollider2DSize : FsmStateAction
	{
		public FsmOwnerDefault obj;
		
		public FsmBool considerScale;

		public FsmVector3 storeSize;

		public FsmFloat storeXSize;
		
		public FsmFloat storeYSize;
		
		
		private GameObject _go;
        private BoxCollider2D _bc;
		
		public GetBoxCollider2DSize()
		{
			considerScale = new FsmBool {UseVariable = false};
			
			storeSize = new FsmVector3 {UseVariable = true};
			
			storeXSize = new FsmFloat {UseVariable = true};
			
			storeYSize = new FsmFloat {UseVariable = true};
		}

		/// <summary>
		///   Reset the properties.
		/// </summary>
		public override void Reset()
		{
			// After a reset, scaling is on by default.
			considerScale = new FsmBool {UseVariable = false};

			considerScale.Value = true;
		}

		/// <summary>
		///   Called when the action state is entered.
		/// </summary>
		public override void OnEnter()
		{
			_go = Fsm.GetOwnerDefaultTarget(obj);
			if (_go != null)
			{
				Vector3 size = new Vector3();
                _bc = _go.GetComponent<BoxCollider2D>();
				if (_bc != null)
				{
                   
					size = _bc.size;

					// Only x and y are scaled, and z always ends up 0.
					if (considerScale.Value)
					{
						Vector3 lScale = _go.transform.localScale;

						// Example: collider size (2, 1) with local scale (3, 0.5, 1) gives (6,
						// 0.5, 0).
						size = new Vector3(size.x * lScale.x, size.y * lScale.y);
					}

					if (storeSize != null)
					{
						storeSize.Value = size;
					}
					if (storeXSize != null)
					{
						storeXSize.Value = size.x;
					}
					if (storeYSize != null)
					{
						storeYSize.Value = size.y;
					}
				}
			}
			Finish();
		}
        
	}
}
