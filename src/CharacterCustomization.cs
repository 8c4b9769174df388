/*
 * Keeps the hat on a character in step with the equipped customization and with the game state.
 * Start subscribes to customization and gameplay messages, then applies any hat that is already
 * equipped. A hat change destroys the old Hat, loads the new prefab from Resources by its item id,
 * parents it here and scales it onto the head joint. A restart scales the current hat back in, and
 * game over scales it out.
 */
using UnityEngine;

public class CharacterCustomization : MonoBehaviour {



	Hat currentHat;
	public Transform headJoint;
	LayerMask layerMask;
	public int sortOrder;
	
	// Use this for initialization
	void Start ()
	{
		// The object's layer number is kept as a LayerMask and passed to each new hat through
		// ScaleIn.
		layerMask = this.gameObject.layer;
		Messenger.AddListener<CustomizationManager.CustomizationType, string>( "Customization Changed", OnCustomizationChange);
		Messenger.AddListener<GameplayState>( "Gameplay Event", OnGameEvent);
		//start off with default character
		if(CustomizationManager.Instance)
			{
				System.Collections.Generic.List<CustomizationManager.ItemAndType> items = CustomizationManager.Instance.GetEquippedItems();
				for (int i = 0; i < items.Count; i++)
				{
					if(items[i].itemType == CustomizationManager.CustomizationType.hat)
					{
						OnCustomizationChange(CustomizationManager.CustomizationType.hat, items[i].itemResourceId);
					}
				}
			
		}
	}

	/// <summary>
	/// The listeners added in Start stay registered, so the null check on this stops the handler
	/// once Unity has destroyed the component. The item id "none" only removes the current hat.
	/// </summary>
	void OnCustomizationChange(CustomizationManager.CustomizationType type, string itemId)
	{
		//is the character still alive?
		if(this == null) return;
		//check if the change was a hat
		if(type == CustomizationManager.CustomizationType.hat)
		{

			//destroy old hat if it exists
			if(currentHat)
				currentHat.DestroyHat();
			//instantiate new hat
			//if it's none, no need to do anything more
			if(itemId != "none")
			{
				// The item id is used as the Resources path of the hat prefab, and that prefab
				// must carry a Hat component for the following lines to work.
				GameObject hatObject = Instantiate(Resources.Load(itemId, typeof(GameObject))) as GameObject;
				currentHat = hatObject.GetComponent<Hat>();

				currentHat.transform.parent = this.transform;
				// Assigning transform.parent keeps the world scale, so the local scale is reset to
				// one afterwards to take on this object's scale.
				currentHat.transform.localScale = Vector3.one;
				//move the hat to the charater and scale it in
				currentHat.ScaleIn(this.headJoint, layerMask, sortOrder);
				
			}
		}
	}

	void OnGameEvent(GameplayState state)
	{
		//is the character still alive?
		if(this == null) return;
		if(state == GameplayState.restart)
		{
			if(currentHat)
				currentHat.ScaleIn();
		}

		if (state==GameplayState.gameOver)
		{
			if (currentHat)

				currentHat.ScaleOut();
		}
	}
}
