/// <summary>
/// Events sent as "UI Event" through the Messenger so open screens can refresh themselves.
/// </summary>
public enum UIState {
    BoughtPremium,
    RefreshSolutionInventory,
    RefreshSolutionButton,
    RefreshWorldSelect,
    UnlockedAllWorlds
}
