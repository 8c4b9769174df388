// What changed in the interface after a purchase or a setting, sent with the "UI Event" message.
public enum UIState
{
	RefreshSolutionButton,
	RefreshSolutionInventory,
	RefreshWorldSelect,
	UnlockedAllWorlds,
	UnlockedWorld,
	BoughtPremium,
	BoughtSolution,
	BoughtCustomizationItem,
	ClearProgress
}
