/*
 * The project's shared enums. Their values are stored as numbers by the save code (board cells,
 * garbage and booster states), so new values go at the end of each list.
 */

/// <summary>
/// Booster kinds. None marks a cell or sapling shape that carries no booster. Sprayers speed up
/// ripening, gnomes double income, the rare ones reach two cells along their axis, and the
/// scarecrow changes the cockroach's wait.
/// </summary>
public enum BoosterTypeEnum
{
    None,
    Sprayer,
    GardenGnome,
    RareSprayer,
    RareGardenGnome,
    Scarecrow,
}

/// <summary>
/// Kinds of rubbish covering a field cell, each with its own sprite and health in GarbageConfig.
/// </summary>
public enum GarbageTypeEnum
{
    Garbage1,
    Garbage2,
    Garbage3,
    Garbage4,
}

/// <summary>
/// The particles a hoe hit on rubbish throws up.
/// </summary>
public enum GarbageDirtTypeEnum
{
    Grass,
    Stones,
}

/// <summary>
/// The crop a sapling shape grows. None marks a cell without a crop.
/// </summary>
public enum ShapeTypeEnum
{
    None,
    Carrot,
    Potato,
    Cabbage,
    Pumpkin,
}

/// <summary>
/// Field looks. Board 0 is always Default; later boards take the following FieldConfig entries in
/// turn.
/// </summary>
public enum FieldTypeEnum
{
    Default,
    Meadow,
    Autumn,
    Winter,
}

/// <summary>
/// Play modes; the game has only the classic one.
/// </summary>
public enum GameMode
{
    CLASSIC,
}

/// <summary>
/// Tutorial steps; each value equals the step number kept in GamePlay.TutorialStep and the
/// "StepIndex" PlayerPrefs key, so an int step casts straight to its name.
/// </summary>
public enum TutorialStepEnum
{
    STEP_5 = 5,
    STEP_9 = 9,
}
