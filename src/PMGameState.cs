// Where the player is, as the game tells the plugin manager (PluginManager.SetGameState).
public enum PMGameState
{
    gameplay,
    main_menu,
    store
}
