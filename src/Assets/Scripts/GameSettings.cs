/*
 * Defines a ScriptableObject asset, created from the Data/GameSettings asset menu, that bundles UI
 * icons, audio clips, color settings and the bubble and creature prefabs for assignment in the
 * editor. Its serializable groups are declared beside it in the global namespace.
 */
using UnityEngine;

namespace Clicker
{
    [CreateAssetMenu(fileName = "GameSettings", menuName = "Data/GameSettings")]
    public class GameSettings : ScriptableObject
    {
        public UIIcons Icons;
        public AudioSettings Audio;
        public ColorsSettings Colors;

        public BubbleView bubblePrefab;
        public CreatureView creaturePrefab;

    }
}

[System.Serializable]
public class ColorsSettings
{
    
}

/// <summary>
/// Reward.icon reads HardMoneyBig and SoftMoneyBig from this group through Core.GameSettings.Icons.
/// </summary>
[System.Serializable]
public class UIIcons
{
    public Sprite SoftMoneySmall;
    public Sprite SoftMoneyBig;
    public Sprite HardMoneySmall;
    public Sprite HardMoneyBig;
    public Sprite CreatureBoxIcon;
    public Sprite QuestionMark;
}

[System.Serializable]
public class AudioSettings
{
    public AudioClip[] LobbyClips;
    public AudioClip[] Clicks;
    public AudioClip[] PopupShow;
    public AudioClip[] PopupHide;
    public AudioClip BubbleOpen;
    public AudioClip Merge;
    public AudioClip Upgrade;
    public AudioClip NewEpoch;
    public AudioClip NewCreature;
    public AudioClip CreatureClick;
    public AudioClip PassiveCoin;
    public AudioClip UIToMap;
    public AudioClip CrystalOpen;
}
