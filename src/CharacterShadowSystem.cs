using UnityEngine;

/// <summary>
/// The blob shadows under the two fighters. Setting a shadow's target makes its
/// BlobShadowController follow that fighter.
/// </summary>
public class CharacterShadowSystem : MonoBehaviour
{
	[System.Serializable]
	public class CharacterShadow
	{
		public BlobShadowController shadow;
		private GameObject _target;
		
		public GameObject target
		{
			get {
				return _target;
			}
			set {
				_target = value;
				shadow.stayBetween.Clear();
				if(value)
					shadow.stayBetween.Add(value.transform);
			}
		}
	}
	
	public CharacterShadow playerShadow = new CharacterShadow();
	public CharacterShadow enemyShadow = new CharacterShadow();
}
