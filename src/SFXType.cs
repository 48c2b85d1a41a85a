/// <summary>
/// Every sound effect SM plays; SM.sfxClips is indexed by these values.
/// </summary>
public enum SFXType
{
    UI_MENU_OPEN,
    UI_MENU_CLOSE,
    UI_SETTINGS_OPEN,
    UI_SETTINGS_CLOSE,
    PIECE_ERROR,
    PIECE_FINISHED,
    EXTRA_PIECES,
    UNFOLD_BONUS,
    BONUS_EARNED,
    HINT,
    UNDO,
    TUTORIAL_4,
    TUTORIAL_5,
    TUTORIAL_6,
    TUTORIAL_FINAL,
    TUTORIAL_RECURRING
}
