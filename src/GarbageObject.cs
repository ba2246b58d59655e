/*
 * Handles hits on a garbage tile. Damage lowers the string health through UnityBigInteger and
 * stops it at zero, updates the shared health bar and text, and spawns a damage label and a dirt
 * particle where the pointer is. Particles collect in particleList, and one restartable coroutine
 * clears them 1.5 seconds after the latest hit. At zero health the owning block is freed and the
 * leftover particles are destroyed. RemoveObject then hands the damage labels to the GameBoard and
 * removes this component. The GarbageInformation object assigned to GarbageInfo is changed in
 * place.
 */
using Numerics;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GarbageObject : MonoBehaviour {
    public GarbageInformation GarbageInfo;
    public Block CurrentBlock;
    /// <summary>
    /// Particle objects spawned since the last cleanup; emptied by DestroyParticle, or in Damage
    /// when the tile is destroyed.
    /// </summary>
    private List<UnityEngine.GameObject> particleList = new List<UnityEngine.GameObject>();
    /// <summary>
    /// Damage label objects created by DamageText and handed to the GameBoard in RemoveObject.
    /// </summary>
    private List<UnityEngine.GameObject> destroyDamageText = new List<UnityEngine.GameObject>();

    /// <summary>
    /// Handle of the pending cleanup coroutine, kept so each new hit can stop it and restart the
    /// 1.5 second timer.
    /// </summary>
    private Coroutine cr_destroyParticle;
    private ParticleSystem garbagePart = new ParticleSystem();
    /// <summary>
    /// Index of the dirt type used on the previous hit, -1 before the first hit; GarbageParticle
    /// uses it so the same type does not come up twice in a row.
    /// </summary>
    private int prev = -1;

    /// <summary>
    /// If an Image is present, its alpha is set to 1 and its RGB is kept.
    /// </summary>
    void Start() {
        if (gameObject.GetComponent<Image>() != null) {
            var color = gameObject.GetComponent<Image>().color;
            color.a = 1;
            gameObject.GetComponent<Image>().color = color;
        }
    }
    /// <summary>
    /// The damage arrives as a decimal string parsed into UnityBigInteger; isCrit only changes the
    /// label color.
    /// </summary>
    public void Damage(string damage, bool isCrit = false) {
        // Without GarbageInfo there is no health to reduce, so the whole hit is skipped, effects
        // included.
        if (GarbageInfo == null) {
            return;
        }

        // Health is lowered only while it is positive, and the result stops at zero: with health
        // 30 and damage 50 it becomes 0, not -20.
        if (new UnityBigInteger(GarbageInfo.CurrentHealth).Value > 0) {
            UnityBigInteger health = new UnityBigInteger();
            health = (new UnityBigInteger(GarbageInfo.CurrentHealth) - new UnityBigInteger(damage)) < 0 ? new UnityBigInteger((BigInteger)0) : new UnityBigInteger(GarbageInfo.CurrentHealth) - new UnityBigInteger(damage);
            GarbageInfo.CurrentHealth = health.ToString;
        }
        
        // The percent is worked out in integers by multiplying by 100 before dividing: health 37
        // of 150 gives 3700 / 150 = 24, so the bar is set to 0.24.
        var proportion = (new UnityBigInteger(GarbageInfo.CurrentHealth) * 100);
        var percent = (int)(proportion.Value / new UnityBigInteger(GarbageInfo.DefaultHealth).Value);
        GamePlayUI.Instance.ChangeHealthProgressBar((float)percent / 100);

        if (GamePlayUI.Instance.GetHealthText != null) {
            GamePlayUI.Instance.GetHealthText.text = new UnityBigInteger(GarbageInfo.CurrentHealth).Short + "/" + new UnityBigInteger(GarbageInfo.DefaultHealth).Short;
        }

        // The effects appear at the pointer, converted into world space through the main camera,
        // rather than at the tile's own position.
        var screenPosition = GameController.Instance.MainCamera.ScreenToWorldPoint(Input.mousePosition);

        DamageText(screenPosition, damage, isCrit);
        GarbageParticle(screenPosition, GarbageInfo.GarbageDirtTypes);

        if(new UnityBigInteger(GarbageInfo.CurrentHealth) <= 0) {
            // In tutorial steps 1 and 4 the tap hint stops, and a hand guide starts that runs from
            // the first spawned shape to block 11 of the first board.
            if (PlayerData.Instance.IsTutorial) {
                if (GamePlay.Instance.TutorialStep == 1) {
                    ScreenTutorial.Instance.StopTap();
                    var hand = BlockShapeSpawner.Instance.ShapeInfoList[0].gameObject.transform;
                    var endPos = GamePlay.Instance.GameBoardList[0].GetAllBlockList[11].transform;
                    ScreenTutorial.Instance.TutorialSteps(hand, endPos, ScreenTutorial.Instance.gameObject.transform);
                } else if(GamePlay.Instance.TutorialStep == 4) {
                    ScreenTutorial.Instance.StopTap();
                    var hand = BlockShapeSpawner.Instance.ShapeInfoList[0].gameObject.transform;
                    var endPos = GamePlay.Instance.GameBoardList[0].GetAllBlockList[11].transform;
                    ScreenTutorial.Instance.TutorialSteps(hand, endPos, ScreenTutorial.Instance.gameObject.transform);
                }
            }

            // The block stops counting as garbage and is cleared before this component is removed.
            if(CurrentBlock != null) {
                CurrentBlock.IsGarbage = false;
                CurrentBlock.ClearBlock();
            }

            // Particles are destroyed here directly, because removing this component also stops
            // the cleanup coroutine.
            if(particleList.Count > 0) {
                for(int i = 0; i < particleList.Count; i++) {
                    Destroy(particleList[i].gameObject);
                }
                particleList.Clear();
            }

            RemoveObject();
        }
    }

    /// <summary>
    /// Creates the current board's damage label prefab under that board and places it at the given
    /// position with z set to 0. The label shows the damage with a minus sign and turns red on a
    /// crit.
    /// </summary>
    private void DamageText(Vector3 position, string damage, bool isCrit = false) {
        var instanceText = Instantiate(GamePlay.Instance.GameBoardList[GamePlay.Instance.CurrentGameBoardId].GetDamageGarbageAnimationPrefab, GamePlay.Instance.GameBoardList[GamePlay.Instance.CurrentGameBoardId].transform);
        position = new Vector3(position.x, position.y, 0);
        instanceText.transform.position = position;
        var text = instanceText.GetComponentInChildren<Text>();

        if (isCrit) {
            text.color = Color.red;
        }

        text.text = "-" + damage;
        destroyDamageText.Add(instanceText);
    }

    private void DestroyDamageText() {
        Destroy(destroyDamageText[0].gameObject);
        List<UnityEngine.GameObject> remainingTexts = new List<UnityEngine.GameObject>();

        for (int i = 0; i < destroyDamageText.Count; i++) {
            if (destroyDamageText[i] != null) {
                remainingTexts.Add(destroyDamageText[i]);
            }
        }
        destroyDamageText = remainingTexts;
    }

    /// <summary>
    /// Waits 1.5 seconds, then destroys every particle object collected up to that point.
    /// </summary>
    IEnumerator DestroyParticle() {
        yield return new WaitForSeconds(1.5f);

        if(particleList.Count > 0) {
            for (int i = 0; i < particleList.Count; i++) {
                Destroy(particleList[i].gameObject);
            }
            particleList.Clear();
        }
    }

    private void GarbageParticle(Vector3 position, GarbageDirtTypeEnum[] types) {
        int randomNum = UnityEngine.Random.Range(0, types.Length - 1);

        // When more than one type exists and the pick matches the previous one, the pick moves by
        // one: previous 0 and pick 0 become 1, previous 2 and pick 2 become 1.
        if(prev == -1) {
            prev = randomNum;
        } else if(types.Length > 1 && prev == randomNum) {
            randomNum = randomNum == 0 ? randomNum + 1 : randomNum - 1;
        }
        prev = randomNum;

        // Only the Grass and Stones types spawn a particle; the instance is parented to this
        // object.
        switch (types[randomNum]) {
            case GarbageDirtTypeEnum.Grass:
                garbagePart = Instantiate(GarbageInfo.GrassParticle, gameObject.transform);
                break; 
            case GarbageDirtTypeEnum.Stones:
                garbagePart = Instantiate(GarbageInfo.StonesParticle, gameObject.transform);
                break;
        }

        particleList.Add(garbagePart.gameObject);
        position = new Vector3(position.x, position.y, 0);
        garbagePart.gameObject.transform.position = position;

        // Three particles are emitted at once, and any pending cleanup is restarted so the 1.5
        // seconds count from the latest hit.
        garbagePart.Emit(3);
        if(cr_destroyParticle == null) {
            cr_destroyParticle = StartCoroutine(DestroyParticle());
        } else {
            StopCoroutine(cr_destroyParticle);
            cr_destroyParticle = StartCoroutine(DestroyParticle());
        }
    }

    /// <summary>
    /// Finds the GameBoard three parents above the block and passes it the damage labels, then
    /// removes only this component, leaving the GameObject in place.
    /// </summary>
    public void RemoveObject() {
        CurrentBlock.transform.parent.parent.parent.GetComponent<GameBoard>().ChangeUsedBlockList(destroyDamageText);
        Destroy(GetComponent<GarbageObject>());
    }
}
