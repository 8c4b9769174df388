/*
 * Drives the shop popup's category tabs. On enable it takes the starting category from
 * GameManager, shows or hides the category buttons, and puts each category's panel animator,
 * button and icon into its selected or unselected form. GoToState later switches category from a
 * clicked button or a given state. The selected category's button is disabled and greyed out, and
 * its title is shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class Popup_Shop : MonoBehaviour 
{
	/// <summary>
	/// SetupShop has visibility rules only for hats, solutions and lightbulbs, so a button for any
	/// other state keeps its current active setting.
	/// </summary>
	public enum ShopState { solutions, lightbulbs, hats, unlocks, Uninitiated };
	public UIGrid categoryGrid;
	public UILabel categoryTitle;
	public List<Category> categories;
	private ShopState currentState;
	private Popup popup;
	
	void Start()
	{
		popup = GetComponent<Popup>();
	}
	
	void OnEnable()
	{
		// Without a GameManager, setup is skipped and currentState keeps its previous value.
		if (GameManager.Instance){
			currentState = GameManager.Instance.shopState;
			SetupShop();
		}
	}
	
	public void OnClickClose()
	{
		popup.PopOut();
	}
	
	/// <summary>
	/// When a button is given, the state argument is ignored and currentState takes the state of
	/// the category whose button matches. If none matches, currentState is unchanged; if several
	/// match, the last one wins.
	/// </summary>
	public void GoToState(GameObject button, ShopState state)
	{
		if (button){
			for (int i = 0; i < categories.Count; i++){
				if (categories[i].button.gameObject == button){
					currentState = categories[i].state;
				}
			}
		}else{
			currentState = state;
		}
		
		
		for (int i = 0; i < categories.Count; i++){
			if (categories[i].state == currentState){
				// The selected panel is restarted in "Deactivated" before "active" is set, whereas
				// SetupShop starts it directly in "Activated".
				categories[i].panelAnimator.Play("Deactivated");
				categories[i].panelAnimator.SetBool("active", true);
				categories[i].button.state = UIButtonColor.State.Disabled;
				categories[i].icon.color = Color.gray;
				categories[i].button.isEnabled = false;
				categories[i].panel.SetDirty();
				categoryTitle.text = Language.Get(categories[i].categoryTitle);
			}else{
				categories[i].panelAnimator.SetBool("active", false);
				categories[i].button.state = UIButtonColor.State.Normal;
				categories[i].button.isEnabled = true;
				categories[i].icon.color = Color.white;
			}
		}
	}
	
	void SetupShop()
	{
		bool inMainMenu = GameManager.Instance.inMainMenu;
		// set up buttons
		for (int i = 0; i < categories.Count; i++){
			if (categories[i].state == ShopState.hats){
				categories[i].button.gameObject.SetActive(true);
			}else if (categories[i].state == ShopState.solutions){
				// hide in the main menu
				categories[i].button.gameObject.SetActive(!inMainMenu);
			}else if (categories[i].state == ShopState.lightbulbs){
				categories[i].button.gameObject.SetActive(true);
			}
			
			if (categories[i].state == currentState){
				categories[i].panelAnimator.Play("Activated");
				categories[i].panelAnimator.SetBool("active", true);
				categories[i].button.state = UIButtonColor.State.Disabled;
				categories[i].icon.color = Color.gray;
				categories[i].button.isEnabled = false;
				categoryTitle.text = Language.Get(categories[i].categoryTitle);
			}else{
				categories[i].panelAnimator.Play("Deactivated");
				categories[i].panelAnimator.SetBool("active", false);
				categories[i].button.state = UIButtonColor.State.Normal;
				categories[i].icon.color = Color.white;
				categories[i].button.isEnabled = true;
			}
		}
		
		// Repositions the grid after buttons are shown or hidden, so the layout matches the
		// visible buttons.
		categoryGrid.Reposition();
	}
	
	public ShopState GetCurrentState()
	{
		return currentState;
	}
	
	[System.Serializable]
	public class Category{
		public ShopState state;
		public string categoryTitle;
		public UIButton button;
		public UISprite icon;
		public Animator panelAnimator;
		public UIPanel panel;
	}
}
