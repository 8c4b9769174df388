using System.Collections.Generic;
using UnityEngine;

public class UIManager : MonoBehaviour
{
	#region Variables

	//Public
	/// <summary>
	/// List of menus this UIManager contains.
	/// </summary>
	[System.Serializable] public class menuObject
	{
		[HideInInspector] public string menuID;
		[HideInInspector] public GameObject root;
		public Menu menu;
	} 
	/// <summary>
	/// List of popups this UIManager contains
	/// </summary>
	[System.Serializable] public class popupObject
	{
		[HideInInspector] public string popupID;
		[HideInInspector] public GameObject root;
		public Popup popup;
	}
	private List<menuObject> menus = new List<menuObject>(); //A list containing all menuObjects
	private List<popupObject> popups = new List<popupObject>(); //A list containing all popupOjects

	//Camera
	/// <summary>
	/// All our UICamera components in the scene. This is a list so we can diasble/enable all cameras through code
	/// </summary>
	private List<UICamera> UICameras = new List<UICamera>();
	//Private
	private bool m_CamerasEnabled;
	/// <summary>
	/// Our currently active menu and popup
	/// </summary>
	private menuObject activeMenu = new menuObject();
	private popupObject activePopup = new popupObject();
	public Animator popupFade;
	/// <summary>
	/// When true this will tell us we shouldn't block anymore UI, as we are currently doing so and don't want to double-block it
	/// </summary>
	private bool m_popupActive;
	/// <summary>
	/// This will be used when we're switching menus, because we can't load another menu while the current menu is pushing out-
	/// </summary>
	private bool menuMovingOut;
	/// <summary>
	/// This will hold the new popup we want to push in, when the current popup has pushed out
	/// </summary>
	private string newPopup;
	/// <summary>
	/// This will hold the new menu we want to push in, when the current menu has pushed out
	/// </summary>
	private string newMenu;
	/// <summary>
	/// If somehow UI isn't getting unblocked, this will unblock it
	/// </summary>
	private float blockSafeTimer;

	/// <summary>
	/// A queue with popups so we can pop them in after another popup is finished
	/// </summary>
	private List<string> popupQueue = new List<string>();

	private TransitionManager transitionManager;

	#endregion
	
	#region Properties

	public static UIManager Instance { get; private set;}

	/// <summary>
	/// Toggle UICamera component on or off from this script. Useful for when we don't want to trigger the picker anymore (i.e. when we are in a popup or when somewhere is fading)
	/// </summary>
	public bool camerasEnabled {
		get {
			return m_CamerasEnabled;
		}
		set {
			for (int i = 0; i < UICameras.Count; i ++) {
				if (UICameras[i] != null)
					UICameras[i].enabled = value;
			}
			m_CamerasEnabled = value;
		}
	}

	public bool popupActive {
		get {
			if (TransactionManager.Instance) {
				if (activePopup.popup != null || TransactionManager.Instance.popupActive)
					m_popupActive = true;
				else
					m_popupActive = false;
			} else return false;
			return m_popupActive;
		}
		set {
			m_popupActive = value;
		}
	}

	#endregion
	
	#region MonoBehaviour
	
	void Awake()
	{
		Instance = this;
		transitionManager = GameObject.Find ("TransitionPanel").GetComponent<TransitionManager>();

		Menu[] foundMenus = FindObjectsOfType<Menu>();
		Popup[] foundPopups = FindObjectsOfType<Popup>();
		
		//Find all Menu components in scene and add them to the menus list
		for (int i = 0; i < foundMenus.Length; i++)
		{
			menuObject m = new menuObject();
			m.menu = foundMenus[i];
			m.root = m.menu.gameObject;
			m.menuID = m.menu.menuID;
			m.root.SetActive(false);
			menus.Add(m);
		}

		//Find all Popup components in scene and add them to the popups list
		for (int i = 0; i < foundPopups.Length; i++)
		{
			popupObject p = new popupObject();
			p.popup = foundPopups[i];
			p.root = p.popup.gameObject;
			p.popupID = p.popup.popupID;
			p.root.SetActive(false);
			popups.Add(p);
		}
	}

	void Update()
	{
		//If something went wrong and UI is still blocked
		if (!popupActive && !camerasEnabled)
		{
			if (blockSafeTimer > 0)
			{
				blockSafeTimer -= Time.deltaTime;
			}
			else
			{
				Debug.Log("UIManager: Force Unblocked UI");
				UnblockAll();
			}
		}
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Push a menu in that is already in the scene (i.e. not a prefab that needs instantiation)
	/// </summary>
	public void PushIn(string menuID)
	{
		if (menuID == activeMenu.menuID && !this.menuMovingOut) //Attempting to load menu that is already active
		{
			return;
		}
		
		if (activeMenu.menu == null) //No menu is currently active
		{
			//Find the menu we want to load in the list
			for (int i = 0; i < menus.Count; i++)
			{
				if (menuID == menus[i].menuID)
				{
					BlockAll();
					
					menus[i].root.SetActive(true);
					menus[i].menu.PushIn();
				}
			}
		}
		else //There is an active menu, so we want to wait for it to transition out before switching menus
		{
			activeMenu.menu.PushOut(); //Push the active menu out
			newMenu = menuID; //Save the menu we wanted to transition in, so we can do it when the active menu is done transitioning out
		}
	}

	/// <summary>
	/// Pushes out the current menu.
	/// </summary>
	public void PushOut()
	{
		BlockAll();

		if (activeMenu.menu != null)
		{
			menuMovingOut = true;
			activeMenu.menu.PushOut();
		}
	}

	/// <summary>
	/// Push a popup in that is already in the scene (i.e. not a prefab that needs instantiation)
	/// </summary>
	public void PopIn(string popupID, bool queue = false)
	{
		if (popupID == activePopup.popupID) //Attempting to load popup that is already active
			return;
		
		if (activePopup.popup == null) //No popup is currently active
		{

			//Find the popup we want to load in the list
			for (int i = 0; i < popups.Count; i++)
			{
				if (popupID == popups[i].popupID)
				{
					BlockAll();
					
					popups[i].root.SetActive(true);
					popups[i].popup.PopIn();

					activePopup.popup = popups[i].popup;
					activePopup.root = popups[i].popup.gameObject;
					activePopup.popupID = popups[i].popup.popupID;

				}
			}
		}
		else //There is an active popup, so we want to wait for it to transition out before switching popups
		{
			if (queue)
				popupQueue.Add(popupID);
			else
			{
				activePopup.popup.PopOut(); //Pop the active popup out
				newPopup = popupID; //Save the popup we wanted to transition in, so we can do it when the active popup is done transitioning out
			}
		}
	}
	#endregion
	
	#region Callbacks
	
	//Called by menu when it has completed push in
	public void MenuHasMovedIn(Menu menu)
	{
		//We can now safely unblock UI, as all push in animations have completed
		UnblockAll();
		
		activeMenu.menu = menu;
		activeMenu.root = menu.gameObject;
		activeMenu.menuID = menu.menuID;
		newMenu = string.Empty;
	}
	
	//Called by popup when it has completed pop in
	public void PopupHasPopedIn(Popup popup)
	{
		//We can now safely unblock UI, as all push in animations have completed
		UnblockAll();
		
		newPopup = string.Empty;
	}
	
	//Called by menu when it has completed push out
	public void MenuHasMovedOut(Menu menu)
	{
		if (activeMenu.menu == menu)
		{
			//Make sure the menu in the list isn't overwriting
			activeMenu.menuID = string.Empty;
			activeMenu.menu = null;
			
			activeMenu.root.SetActive(false);
			activeMenu.root = null;
			
			menuMovingOut = false;
		}
		else
		{
			Debug.Log("Something went wrong in UIManager: MenuHasMovedOut. Menu: " + menu.name);
			return;
		}

		//We can now safely unblock UI, as all push out animations have completed
		UnblockAll();
		
		//If user switches menu we want to transition the new menu in
		if (!string.IsNullOrEmpty(newMenu))
		{
			PushIn(newMenu);
		}
	}
	
	//Called by popup when it has completed pop out
	public void PopupHasPopedOut(Popup popup)
	{
		if (activePopup.popup == popup)
		{
			//Make sure the menu in the list isn't overwriting
			activePopup.popupID = string.Empty;
			activePopup.popup = null;
			
			activePopup.root.SetActive(false);
			activePopup.root = null;
		}
		else
		{
			Debug.Log("Something went wrong in UIManager: PopupHasPopedOut. Popup: " + popup.name);
			return;
		}

		//We can now safely unblock UI, as all pop out animations have completed
		UnblockAll();
		
		//If user switches popup we want to transition the new popup in
		if (!string.IsNullOrEmpty(newPopup))
		{
			PopIn(newPopup, false);
		} 
		else if (popupQueue.Count > 0) {
			string popupID = popupQueue[0];
			popupQueue.RemoveAt(0);
			PopIn(popupID, false);
		}
	}
	#endregion

	#region Transitions

	public void Transition(TransitionManager.TransitionType transition, GameplayManager manager = null) {
		transitionManager.Transition (transition, manager);
	}
	#endregion

	#region Private methods

	//Toggles the picker on and off. This is so we can easily block all UI inputs and pushing in/out
	public void BlockAll()
	{
		blockSafeTimer = 3f;
		camerasEnabled = false;
	}

	public void UnblockAll()
	{
		blockSafeTimer = 0f;
		camerasEnabled = true;
	}

	public void FindCameras()
	{
		UICameras.Clear();
		UICamera[] cameras = FindObjectsOfType<UICamera>();
		for (int i = 0; i < cameras.Length; i++)
		{
			UICameras.Add(cameras[i]);
		}
	}
	#endregion
}
