// The game's assets themselves: the game board prefab (a 5x5 field of cells), the sapling and
// booster shape prefabs with their forms, the shelf cards, the animation, text and particle
// objects, and the configs that point at them. Prefabs are UI hierarchies built with Ui and kept
// out of the scene with Engine.MakeAsset; configs are ScriptableObjects registered by their
// Resources names. Everything is made in one fixed order, so instance ids match on every start.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class GameAssets
    {
        /// <summary>Side of one field cell and of one shape cell, in pixels (5 cells fill a 900 field).</summary>
        const float CellSize = 170f;
        /// <summary>Shelf shapes are shown at this scale on their cards; the dragged copy is full size.</summary>
        const float ShelfScale = 0.4f;

        static partial void BuildAll()
        {
            Engine.BeginLoad();

            // Objects the prefabs and configs share.
            var backFigure = BuildBackFigure();
            var incomeText = BuildPopText("IncomeText", new Color(1f, 0.85f, 0.1f, 1f));
            var damageText = BuildPopText("DamageText", Color.white);
            var grassParticle = BuildParticle("GrassParticle");
            var stonesParticle = BuildParticle("StonesParticle");

            // Configs first, as the board and the shapes only point at prefabs.
            GarbageConfig = Asset(ScriptableObject.CreateInstance<GarbageConfig>(), "GarbageConfig");
            GarbageConfig.GarbageInfoList = new List<GarbageInformation>
            {
                Garbage(GarbageTypeEnum.Garbage1, "garbage1", "10", 4, grassParticle, stonesParticle, GarbageDirtTypeEnum.Grass, GarbageDirtTypeEnum.Stones),
                Garbage(GarbageTypeEnum.Garbage2, "garbage2", "20", 3, grassParticle, stonesParticle, GarbageDirtTypeEnum.Grass, GarbageDirtTypeEnum.Stones),
                Garbage(GarbageTypeEnum.Garbage3, "garbage3", "40", 2, grassParticle, stonesParticle, GarbageDirtTypeEnum.Stones, GarbageDirtTypeEnum.Grass),
                Garbage(GarbageTypeEnum.Garbage4, "garbage4", "80", 1, grassParticle, stonesParticle, GarbageDirtTypeEnum.Stones, GarbageDirtTypeEnum.Grass),
            };

            FieldConfig = Asset(ScriptableObject.CreateInstance<FieldConfig>(), "FieldConfig");
            FieldConfig.FieldInfoList = new List<FieldInformation>();
            foreach (FieldTypeEnum type in new[] { FieldTypeEnum.Default, FieldTypeEnum.Meadow, FieldTypeEnum.Autumn, FieldTypeEnum.Winter })
            {
                string n = type.ToString().ToLowerInvariant();
                FieldConfig.FieldInfoList.Add(new FieldInformation
                {
                    FieldType = type,
                    FieldId = (int)type,
                    FiedSprite = Art.Sprite("field_" + n),
                    TileSprite = Art.Sprite("tiles_" + n),
                    CellSprite = Art.Sprite("cell_" + n),
                    GarbageConfig = GarbageConfig,
                });
            }

            HoeConfig = Asset(ScriptableObject.CreateInstance<HoeConfig>(), "HoeConfig");
            HoeConfig.BaseDamage = new HoeBaseDamage
            {
                DefaultBaseDamage = "5", CurrentBaseDamage = "5",
                DefaultAddBaseDamage = "5", AddBaseDamage = "5",
                Level = "1", CurrentUpgrade = 1, MaxUpgrade = 100,
                DefaultCostUpgrade = "100", CurrentCostUpgrade = "100",
            };
            HoeConfig.CriticalHit = new HoeCriticalHit
            {
                DefaultChanceCriticalHit = 5, CurrentChanceCriticalHit = 5,
                DefaultAddChanceCriticalHit = 1, AddChanceCriticalHit = 1,
                Level = "1", CurrentUpgrade = 1, MaxUpgrade = 96,
                DefaultCostUpgrade = "200", CurrentCostUpgrade = "200",
            };
            HoeConfig.MultiCriticalHit = new HoeMultiCriticalHit
            {
                DefaultMultiCriticalHit = 2, CurrentMultiCriticalHit = 2,
                DefaultAddMultiCriticalHit = 0.5f, AddMultiCriticalHit = 0.5f,
                Level = "1", CurrentUpgrade = 1, MaxUpgrade = 50,
                DefaultCostUpgrade = "300", CurrentCostUpgrade = "300",
            };

            SaveGameBoardConfig = Asset(ScriptableObject.CreateInstance<SaveGameBoardConfig>(), "SaveGameBoardConfig");

            // Saplings: BlockID = ShapeID = index in the shelf list. Each form lists its cells
            // (row, column) in the 3x3 grid; a form's first cell must be in row 0, because
            // GamePlay.CanPlaceShape adds the first cell's row (startOffsetX) where it would
            // subtract it, which is only right when that row is 0.
            ShapeBlockList = Asset(ScriptableObject.CreateInstance<ShapeBlockList>(), "ShapeBlockList");
            ShapeBlockList.ShapeBlocks = new List<ShapeBlockSpawn>
            {
                Sapling(0, ShapeTypeEnum.Carrot, "carrot", new Color(1f, 0.55f, 0.1f, 0.5f), "5", 3f, "10", 1, backFigure,
                    new[] { new[] { (0, 1) } }),
                Sapling(1, ShapeTypeEnum.Potato, "potato", new Color(0.75f, 0.6f, 0.35f, 0.5f), "30", 5f, "150", 2, backFigure,
                    new[] { new[] { (0, 1), (0, 2) }, new[] { (0, 1), (1, 1) } }),
                Sapling(2, ShapeTypeEnum.Cabbage, "cabbage", new Color(0.45f, 0.85f, 0.35f, 0.5f), "120", 7f, "800", 4, backFigure,
                    new[] { new[] { (0, 0), (0, 1), (0, 2) }, new[] { (0, 1), (1, 1), (2, 1) } }),
                Sapling(3, ShapeTypeEnum.Pumpkin, "pumpkin", new Color(1f, 0.7f, 0.1f, 0.5f), "500", 10f, "4000", 6, backFigure,
                    new[]
                    {
                        new[] { (0, 1), (1, 1), (1, 2) },
                        new[] { (0, 1), (0, 2), (1, 1) },
                        new[] { (0, 1), (0, 2), (1, 2) },
                        new[] { (0, 2), (1, 1), (1, 2) },
                    }),
            };

            // Boosters follow the saplings: BlockIDs 4..8, one cell each, four facing forms.
            int id = ShapeBlockList.ShapeBlocks.Count;
            ShapeBlockList.BoosterBlocks = new List<BoosterInfo>
            {
                Booster(id++, BoosterTypeEnum.Sprayer, "sprayer", "Sprayer", new Color(0.3f, 0.6f, 1f, 0.6f), 60f),
                Booster(id++, BoosterTypeEnum.GardenGnome, "gnome", "GardenGnome", new Color(1f, 0.35f, 0.3f, 0.6f), 60f),
                Booster(id++, BoosterTypeEnum.RareSprayer, "rare_sprayer", "RareSprayer", new Color(0.2f, 0.3f, 1f, 0.6f), 120f),
                Booster(id++, BoosterTypeEnum.RareGardenGnome, "rare_gnome", "RareGardenGnome", new Color(0.8f, 0.2f, 0.8f, 0.6f), 120f),
                Booster(id++, BoosterTypeEnum.Scarecrow, "scarecrow", "Scarecrow", new Color(0.9f, 0.8f, 0.3f, 0.6f), 90f),
            };

            BoardPrefab = BuildBoard(incomeText, damageText);
            SaplingCardPrefab = BuildSaplingCard();
            BoosterCardPrefab = BuildBoosterCard();

            Engine.EndLoad();
        }

        // ------------------------------------------------------------------ small prefabs

        static T Prefab<T>(T component) where T : Component
        {
            Engine.MakeAsset(component.gameObject);
            return component;
        }

        static Text Label(string name, Transform parent, float x, float y, float w, float h, int size, string text = "", string term = null)
        {
            var t = Ui.Text(name, parent, x, y, w, h, text, term);
            t.fontSize = size;
            t.alignment = TextAnchor.MiddleCenter;
            return t;
        }

        /// <summary>The plant's back figure, sized over the planted cells (drawn above them, so it lets presses through).</summary>
        static GameObject BuildBackFigure()
        {
            var img = Ui.Image("BackFigure", null, 0, 0, CellSize, CellSize, Art.Sprite("back_figure"));
            return Prefab(img).gameObject;
        }

        /// <summary>A "+N" or "-N" text shown where it is put and removed after a moment.</summary>
        static GameObject BuildPopText(string name, Color color)
        {
            var t = Label(name, null, 0, 0, 300, 70, 48);
            t.color = color;
            t.gameObject.AddComponent<PopTextLifetime>();
            return Prefab(t).gameObject;
        }

        static ParticleSystem BuildParticle(string name)
        {
            var go = new GameObject(name);
            return Prefab(go.AddComponent<ParticleSystem>());
        }

        static GarbageInformation Garbage(GarbageTypeEnum type, string sprite, string health, int spawnCount,
            ParticleSystem grass, ParticleSystem stones, params GarbageDirtTypeEnum[] dirt)
            => new GarbageInformation
            {
                GargabeType = type,
                GarbageSprite = Art.Sprite(sprite),
                DefaultHealth = health,
                CurrentHealth = health,
                SpawnCount = spawnCount,
                GrassParticle = grass,
                StonesParticle = stones,
                GarbageDirtTypes = dirt,
            };

        /// <summary>The planted crop (or placed booster) on a cell: its picture and the skeleton renderer.</summary>
        static GameObject BuildAnimationObject(string name, string sprite)
        {
            var img = Ui.Image(name, null, 0, 0, CellSize - 20, CellSize - 20, Art.Sprite(sprite));
            img.gameObject.AddComponent<Spine.Unity.SkeletonAnimation>();
            return Prefab(img).gameObject;
        }

        // ------------------------------------------------------------------ shapes

        /// <summary>
        /// A shape prefab: a 3x3 grid (root centred on cell 1-1), one child group per form. In a form
        /// each cell is an Image "Block-ROW-COLUMN" (with its BlockElement and an Icon) under a back
        /// Image; the group itself is the form's BackBlock, so showing a form shows its cells.
        /// </summary>
        static ShapeInfo BuildShape(string name, (int r, int c)[][] forms, string icon, out List<Image>[] blocks, out Transform[] groups)
        {
            var root = Ui.Image(name, null, 0, 0, 3 * CellSize, 3 * CellSize, null, true);
            root.color = new Color(1, 1, 1, 0);
            var shape = root.gameObject.AddComponent<ShapeInfo>();
            shape.ShapeFormsList = new List<ShapeForms>();
            blocks = new List<Image>[forms.Length];
            groups = new Transform[forms.Length];
            for (int f = 0; f < forms.Length; f++)
            {
                var group = Ui.Fill("Form" + f, root.transform);
                blocks[f] = new List<Image>();
                groups[f] = group.transform;
                foreach (var (r, c) in forms[f])
                {
                    var back = Ui.Image("Back_" + r + "_" + c, group.transform, (c - 1) * CellSize, (1 - r) * CellSize, CellSize - 6, CellSize - 6);
                    var block = Ui.Image("Block-" + r + "-" + c, back.transform, 0, 0, CellSize - 6, CellSize - 6, Art.Sprite("shape_cell"));
                    block.gameObject.AddComponent<BlockElement>().PosInPrefab = new Vector2Int(r, c);
                    Ui.Image("Icon", block.transform, 0, 0, CellSize - 40, CellSize - 40, Art.Sprite(icon));
                    blocks[f].Add(block);
                }
                if (f > 0) group.SetActive(false);
                shape.ShapeFormsList.Add(new ShapeForms { BackBlock = group, BlockList = blocks[f], Cell = new GameObject[0] });
            }
            return shape;
        }

        static ShapeBlockSpawn Sapling(int id, ShapeTypeEnum type, string art, Color color, string income, float ripening,
            string cost, int unlockedLevel, GameObject backFigure, (int r, int c)[][] forms)
        {
            var shape = BuildShape("Sapling" + id + "Shape", forms, art, out _, out _);
            shape.ShapeID = id;
            shape.ShapeType = type;
            shape.ShapeSprite = Art.Sprite(art);
            shape.isBooster = false;
            shape.BoosterType = BoosterTypeEnum.None;
            shape.BackColor = color;
            shape.BackCellColor = new Color(1, 1, 1, 0);
            foreach (var form in shape.ShapeFormsList) form.BackBlockPrefab = backFigure;
            Prefab(shape);

            return new ShapeBlockSpawn
            {
                BlockID = id,
                shapeBlock = shape.gameObject,
                SaplingName = "Sapling" + id,
                SaplingSprite = Art.Sprite(art),
                CurrentSaplingCount = 0,
                MaxSaplingCount = 1,
                SaveDefaultIncome = income,
                DefaultIncomePerSecond = income,
                CurrentIncomePerSecond = income,
                CurrentLevelUp = 1,
                CurrentExp = 0,
                MaxExp = id == 0 ? 25 : 50,
                RipeningTime = ripening,
                DefaultCostLevelUp = cost,
                CurrentCostLevelUp = cost,
                UpgradeAlpha = 0.0954f,
                UnlockedLevel = unlockedLevel,
                BlockColor = color,
                ShapeAnimationObject = BuildAnimationObject("Crop" + id, art),
            };
        }

        /// <summary>
        /// A booster: one cell (Block-0-1) and four forms facing up, right, down and left, as
        /// GamePlayMathematics reads them from the placed cell (row 0 is the field's top row).
        /// The arrows (the form's Cell images) show the cells it acts on: the one it faces, or
        /// for the rare ones the two along its axis.
        /// </summary>
        static BoosterInfo Booster(int id, BoosterTypeEnum type, string art, string term, Color color, float timer)
        {
            var one = new[] { (0, 1) };
            var shape = BuildShape(type + "Shape", new[] { one, one, one, one }, art, out _, out var groups);
            bool rare = type == BoosterTypeEnum.RareSprayer || type == BoosterTypeEnum.RareGardenGnome;
            for (int f = 0; f < 4; f++)
            {
                var form = shape.ShapeFormsList[f];
                form.IsTopActive = f == 0;
                form.IsRightActive = f == 1;
                form.IsDownActive = f == 2;
                form.IsLeftActive = f == 3;
                var cells = new List<GameObject>();
                if (type != BoosterTypeEnum.Scarecrow)
                {
                    // Up, right, down, left from the booster cell's centre (0, CellSize).
                    var dirs = new[] { new Vector2(0, 1), new Vector2(1, 0), new Vector2(0, -1), new Vector2(-1, 0) };
                    var d = dirs[f];
                    cells.Add(Arrow(groups[f], d));
                    if (rare) cells.Add(Arrow(groups[f], -d));
                }
                form.Cell = cells.ToArray();
            }
            shape.ShapeID = id;
            shape.ShapeType = ShapeTypeEnum.None;
            shape.ShapeSprite = Art.Sprite(art);
            shape.isBooster = true;
            shape.BoosterType = type;
            shape.BoosterSprite = Art.Sprite(art);
            shape.BackColor = color;
            shape.BackCellColor = new Color(1, 1, 1, 1);
            shape.BoosterUsedSprite = Art.Sprite(art + "_used");
            Prefab(shape);

            return new BoosterInfo
            {
                BoosterName = term + "Name",
                BoosterDescription = term + "Description",
                BlockID = id,
                BoosterType = type,
                BoosterBlock = shape.gameObject,
                BoosterSprite = Art.Sprite(art),
                IsBoosterActive = false,
                IsPosted = false,
                DefaultBoosterTimer = timer,
                CurrentBoosterTimer = timer,
                BlockColor = color,
                CurrentBoosterCount = 0,
                MaxBoosterCount = 1,
                BoosterAnimationObject = BuildAnimationObject(type + "Animation", art),
            };
        }

        static GameObject Arrow(Transform group, Vector2 d)
        {
            var name = d.y > 0 ? "ArrowUp" : d.y < 0 ? "ArrowDown" : d.x > 0 ? "ArrowRight" : "ArrowLeft";
            float edge = CellSize / 2 - 20;
            return Ui.Image(name, group, d.x * edge, CellSize + d.y * edge, 36, 36, Art.Sprite("arrow")).gameObject;
        }

        // ------------------------------------------------------------------ game board

        /// <summary>
        /// GameBoard (900x900) / Tiles (TileImage) / Cells (AdaptationFields) / Cell-ROW-COLUMN (Block):
        /// a cell is three parents below the board, as GarbageObject.RemoveObject climbs, and the
        /// plants' back figures go under Tiles, above the cells. Row 0 is the top row.
        /// </summary>
        static GameBoard BuildBoard(GameObject incomeText, GameObject damageText)
        {
            var rootGo = Ui.Node("GameBoard", null, 0, 0, 900, 900);
            var board = rootGo.AddComponent<GameBoard>();
            var root = rootGo.transform;

            var fieldImage = Ui.Image("FieldImage", root, 0, 0, 900, 900, Art.Sprite("field_default"));
            var tiles = Ui.Image("Tiles", root, 0, 0, 5 * CellSize + 20, 5 * CellSize + 20, Art.Sprite("tiles_default"));
            var cellsGo = Ui.Node("Cells", tiles.transform, 0, 0, 5 * CellSize, 5 * CellSize);
            var adaptation = cellsGo.AddComponent<AdaptationFields>();

            var blocks = new List<Block>();
            for (int r = 0; r < 5; r++)
                for (int c = 0; c < 5; c++)
                {
                    var cellImage = Ui.Image("Cell-" + r + "-" + c, cellsGo.transform, (c - 2) * CellSize, (2 - r) * CellSize, CellSize, CellSize, Art.Sprite("cell_default"), true);
                    var go = cellImage.gameObject;
                    var collider = go.AddComponent<BoxCollider2D>();
                    collider.size = new Vector2(CellSize, CellSize);
                    var block = go.AddComponent<Block>();
                    block.rowID = r;
                    block.columnID = c;
                    block.blockID = -1;
                    block.BackCellImage = Ui.Image("BackCell", go.transform, 0, 0, CellSize, CellSize);
                    block.BackCellImage.color = new Color(1, 1, 1, 0);
                    block.blockImage = Ui.Image("BlockImage", go.transform, 0, 0, CellSize - 10, CellSize - 10);
                    block.blockImage.color = new Color(1, 1, 1, 0);
                    var progressBack = Ui.Image("RipeningBack", go.transform, 0, -CellSize / 2 + 14, CellSize - 30, 16, Art.Sprite("bar_back"));
                    var progress = Ui.Bar("Ripening", progressBack.transform, 0, 0, CellSize - 30, 16);
                    progressBack.gameObject.SetActive(false);
                    Ui.Set(block, "boxCollider", collider);
                    Ui.Set(block, "backProgressBar", progressBack.gameObject);
                    Ui.Set(block, "progressBar", progress);
                    blocks.Add(block);
                }

            var closed = Ui.Image("FieldClosed", root, 0, 0, 900, 900, Art.Sprite("field_closed"), true);
            closed.color = new Color(0, 0, 0, 0.6f);
            var unlockText = Label("UnlockLevelText", closed.transform, 0, 0, 800, 120, 48);

            board.FieldImage = fieldImage;
            board.TileImage = tiles;
            board.FieldType = FieldTypeEnum.Default;
            Ui.Set(board, "adaptationFields", adaptation);
            Ui.Set(board, "blockList", blocks);
            Ui.Set(board, "incomeAnimation", incomeText);
            Ui.Set(board, "fieldClosed", closed.gameObject);
            Ui.Set(board, "unlockLevelText", unlockText);
            Ui.Set(board, "DamageGarbageAnimationPrefab", damageText);
            // Only the last entry of a board's list is read, as the start of the next board's
            // health chain (each later type doubles it): 20 gives field 1 the Garbage1..4
            // defaults doubled (20, 40, 80, 160). Board 0 takes its fixed rubbish from GarbageConfig.
            Ui.Set(board, "garbageHealthInfo", new List<GameBoard.GarbageHealthConfig>
            {
                new GameBoard.GarbageHealthConfig { GarbageType = GarbageTypeEnum.Garbage1, Health = "3" },
                new GameBoard.GarbageHealthConfig { GarbageType = GarbageTypeEnum.Garbage2, Health = "5" },
                new GameBoard.GarbageHealthConfig { GarbageType = GarbageTypeEnum.Garbage3, Health = "10" },
                new GameBoard.GarbageHealthConfig { GarbageType = GarbageTypeEnum.Garbage4, Health = "20" },
            });
            return Prefab(board);
        }

        // ------------------------------------------------------------------ cards

        /// <summary>
        /// SaplingCard (1000x240) / Unlocked (ShapeSpawn with the shelf shape, picture, name,
        /// income, count, level bar, LevelUpButton) and Locked (cover with the unlock text).
        /// The shape is dragged out as a copy under Unlocked (ShapeSpawn's parent).
        /// </summary>
        static ShapeInfoPrefab BuildSaplingCard()
        {
            var rootImg = Ui.Image("SaplingCard", null, 0, 0, 1000, 240, Art.Sprite("card"), true);
            var card = rootImg.gameObject.AddComponent<ShapeInfoPrefab>();
            var root = rootImg.transform;

            var unlocked = Ui.Fill("Unlocked", root);
            var u = unlocked.transform;
            var spawn = Ui.Node("ShapeSpawn", u, -390, 0, 3 * CellSize, 3 * CellSize);
            spawn.transform.localScale = new Vector3(ShelfScale, ShelfScale, 1);
            var picture = Ui.Image("SaplingImage", u, -225, 40, 90, 90, Art.Sprite("carrot"));
            var name = Label("SaplingName", u, 20, 70, 300, 60, 42);
            var income = Label("SaplingIncome", u, -120, -40, 160, 50, 36);
            var count = Label("SaplingCount", u, 130, -40, 140, 50, 36);
            var progressBack = Ui.Image("LevelProgressBack", u, 20, -90, 300, 30, Art.Sprite("bar_back"));
            var progress = Ui.Bar("LevelProgress", progressBack.transform, 0, 0, 300, 30);
            var progressText = Label("LevelProgressText", progressBack.transform, 0, 0, 300, 30, 26);
            var button = Ui.Button("LevelUpButton", u, 360, 0, 240, 150);
            Label("LevelUpLabel", button.transform, 0, 30, 230, 50, 34, "", "Upgrade");
            var cost = Label("LevelUpCost", button.transform, 0, -30, 230, 50, 34);
            var addFigure = Ui.Image("AddFigureAnimation", u, -225, -60, 90, 90, Art.Sprite("add_figure"));
            var figure = Ui.Image("FigureImage", addFigure.transform, 0, 0, 60, 60, Art.Sprite("carrot"));
            addFigure.gameObject.AddComponent<Animator>();
            addFigure.gameObject.SetActive(false);

            var locked = Ui.Image("Locked", root, 0, 0, 1000, 240, Art.Sprite("card_locked"), true);
            locked.color = new Color(0.2f, 0.2f, 0.2f, 0.9f);
            var lockedText = Label("UnlockedText", locked.transform, 0, 0, 900, 80, 40);
            locked.gameObject.SetActive(false);

            card.ShapeSpawn = spawn.transform;
            card.SaplingNameText = name;
            card.SaplingIncomPerSecondText = income;
            card.SaplingCountText = count;
            card.SaplingImage = picture;
            card.ProgressImage = progress;
            card.ProgressValueText = progressText;
            card.LevelUpButton = button;
            // Upgrades needed for each raise of the planting cap (card 0 sets its own, the same).
            card.UnlockLevel = new List<int> { 10, 40, 50 };
            Ui.Set(card, "unlockedShape", unlocked);
            Ui.Set(card, "lockedShape", locked.gameObject);
            Ui.Set(card, "unlockedText", lockedText);
            Ui.Set(card, "lvlLocalization", "lvlText");
            Ui.Set(card, "unlockedOneLocalization", "unlockedOne");
            Ui.Set(card, "unlockedTwoLocalization", "unlockedTwo");
            Ui.Set(card, "costUpgradeText", cost);
            Ui.Set(card, "addFigureAnimation", addFigure.gameObject);
            Ui.Set(card, "figureImage", figure);
            return Prefab(card);
        }

        /// <summary>
        /// BoosterCard (1000x200): SpawnBooster with the shelf booster under LockPanel (which
        /// covers it until the booster is activated), name, description, timer over
        /// BackProgress, uses left, and ActivateButton.
        /// </summary>
        static BoosterInformation BuildBoosterCard()
        {
            var rootImg = Ui.Image("BoosterCard", null, 0, 0, 1000, 200, Art.Sprite("card"), true);
            var card = rootImg.gameObject.AddComponent<BoosterInformation>();
            var root = rootImg.transform;

            // The booster cell (Block-0-1) sits one cell above the shape's centre, so the shape is
            // put lower to show that cell in the middle of the card (-68 + 0.4 * 170 = 0).
            var spawn = Ui.Node("SpawnBooster", root, -390, -68, 3 * CellSize, 3 * CellSize);
            spawn.transform.localScale = new Vector3(ShelfScale, ShelfScale, 1);
            // Covers the whole shelf shape (which reaches below the card) until activation.
            var lockPanel = Ui.Image("LockPanel", root, -390, -40, 220, 280, Art.Sprite("lock"), true);
            lockPanel.color = new Color(0.2f, 0.2f, 0.2f, 0.8f);
            var name = Label("BoosterName", root, 0, 55, 480, 60, 40);
            var description = Label("BoosterDescription", root, 0, -25, 480, 90, 26);
            var backProgress = Ui.Image("BackProgress", root, 0, -80, 200, 40, Art.Sprite("timer_back"));
            backProgress.gameObject.SetActive(false);
            var timer = Label("BoosterTimer", root, 0, -80, 200, 40, 32);
            var count = Label("BoosterCount", root, 190, -80, 120, 40, 32);
            var button = Ui.Button("ActivateButton", root, 370, 0, 240, 140);
            Label("ActivateLabel", button.transform, 0, 0, 230, 60, 34, "", "Activate");

            card.SpawnBooster = spawn.transform;
            Ui.Set(card, "boosterNameText", name);
            Ui.Set(card, "boosterDescriptionText", description);
            Ui.Set(card, "boosterTimerText", timer);
            Ui.Set(card, "boosterCountText", count);
            Ui.Set(card, "boosterActiveButton", button);
            Ui.Set(card, "lockPanel", lockPanel.gameObject);
            Ui.Set(card, "backProgress", backProgress.gameObject);
            return Prefab(card);
        }
    }

    /// <summary>
    /// Removes a shown "+N" or damage text after a moment, as the text's animation would end; the
    /// scripts that show these texts do not remove them.
    /// </summary>
    public class PopTextLifetime : MonoBehaviour
    {
        public float Seconds = 1.5f;

        void Start()
        {
            Destroy(gameObject, Seconds);
        }
    }
}
