/*
 * Signatures for the game's event callbacks: most carry no data, and the rest pass a success flag,
 * a creature id, the new UI state or the frame's delta time.
 */
namespace Clicker {
	public delegate void OnAuthComplete(bool success);
	public delegate void OnTimeLoaded();
	public delegate void OnCreatureRemoved();
	public delegate void OnMoneySoftSpeedUpdated();
	public delegate void OnEpochSelected();
	public delegate void OnMergeBonusEvent();
	public delegate void OnPlayerDataChanged();
	public delegate void OnNewCreatureInCollection(int creatureId);
	public delegate void OnUIStateChanged(UIState state);
	public delegate void OnUpdateDelta(float deltaTime);
}

// global: ScenesLoader is in the global namespace
public delegate void OnSceneLoaded();
