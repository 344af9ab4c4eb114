/*
 * Runs a duel mini-game against one enemy. StartDanTiao freezes the rest of the battle and starts
 * a countdown coroutine, which sets isStart when it finishes. Update then drops left and right
 * command icons from the object pool. playerAttack lets the player clear the oldest icon with a
 * matching direction; a wrong press, an empty list or an icon reaching the bottom makes the enemy
 * attack. When either side's HP reaches zero, EndDanTiao returns the icons to the pool and
 * restores the scene.
 */
using DG.Tweening;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FenriNex
{
    /// <summary>单挑</summary>
    public class DanTiao : MonoBehaviour
    {
        public static DanTiao Instance { get; private set; }

        public GameObject[] cmd_Prefabs;
        /// <summary>
        /// Set by StartDanTiao; Update and playerAttack dereference it, so neither should run
        /// before a duel has started.
        /// </summary>
        internal Enemy emyInfo;
        /// <summary>
        /// Starts at 0, so the first icon spawns on the first frame after isStart becomes true.
        /// </summary>
        float timeCd;
        [SerializeField] float timeCdMax = 0.5f;
        float fallSpeed = 1.5f;
        public bool isStart = false;

        List<RectTransform> cmdList = new List<RectTransform>();

        private void Awake()
        {
            Instance = this;
        }

        public void StartDanTiao(Enemy emyInfo)
        {
            emyInfo.anim.timeScale = 1;
            SoundExtension.PlaySound(GameEntry.Sound, 1004);
            gameObject.SetActive(true);
            StartCoroutine(StartCountDown());
            // Greys out the four skill icons while the duel lasts; EndDanTiao sets them back to
            // white.
            for (int i = 0; i < 4; i++)
            {
                GameForm.Instance.SkillIconArr[i].color = new Color(0.5f, 0.5f, 0.5f);
            }
            this.emyInfo = emyInfo;

            emyInfo.transform.DOKill(false);
            emyInfo.StateToIdle();
            Player.Instance.StateToIdle();

            GameController.Instance.isDanTiao = true;
            GameCamera.Instance.ZoomIn(0.5f, 0);
            // Both enemy lists are walked, and every enemy except the duel opponent is hidden;
            // EndDanTiao unhides the same set.
            for (int k = 0; k < 2; k++)
            {
                foreach (var item in GameController.Instance.enemyList[k])
                {
                    if (item != emyInfo)
                    {
                        item.Hide();
                    }
                }
            }
            // Walking backwards keeps the remaining indices valid if OnClose removes its item from
            // FlyItemList.
            for (int i = GameController.Instance.FlyItemList.Count - 1; i >= 0; i--)
            {
                GameController.Instance.FlyItemList[i].OnClose();
            }

            //隐藏血条
            foreach (var mt in emyInfo.GetComponentsInChildren<Transform>())
            {
                if (mt.tag == "hpBlock") 
                {
                    mt.gameObject.SetActive(false);
                }
            }

            GameForm.Instance.PlayEffect_DantiaoStart();
            GameController.Instance.SetPlayingEffect(true, 0.5f);
        }



        void EndDanTiao()
        {
            SoundExtension.PlaySound(GameEntry.Sound, 1005);
            // Deactivating the GameObject a few lines below also halts Update, because Unity stops
            // calling Update on inactive objects.
            StopCoroutine(StartCountDown());
            isStart = false;
            GameController.Instance.isDanTiao = false;
            for (int i = 0; i < 4; i++)
            {
                GameForm.Instance.SkillIconArr[i].color = new Color(1, 1, 1);
            }
            GameCamera.Instance.ZoomRecory();
            gameObject.SetActive(false);
            // Each remaining icon goes back to the pool under the key derived from its name,
            // matching the key it was spawned with.
            for (int i = cmdList.Count - 1; i >= 0; i--)
            {
                var trfm = cmdList[i];
                cmdList.Remove(trfm);
                int index = isRightPos_Cmd(trfm) ? 1 : 0;
                GameEntry.MyObjectPool.Unspawn($"cmd_{index}", trfm.gameObject);
            }


            cmdList.Clear();


            for (int k = 0; k < 2; k++)
            {
                foreach (var item in GameController.Instance.enemyList[k])
                {
                    if (item != emyInfo)
                    {
                        item.UnHide();
                    }
                }
            }

            GameForm.Instance.PlayEffect_DantiaoEnd();
        }

        IEnumerator StartCountDown()
        {
            GameForm.Instance.countDown.gameObject.SetActive(true);
            // Each picture scales to 1 and fades in over 0.3 s, shows for 0.5 s, then snaps to
            // scale 2 and alpha 0 for the next one; with three pictures the countdown takes 1.5 s
            // before isStart is set.
            for (int i = 0; i < GameForm.Instance.picture.Length; i++)
            {
                GameForm.Instance.image.sprite = GameForm.Instance.picture[i];
                GameForm.Instance.image.SetNativeSize();
                GameForm.Instance.image.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f);
                GameForm.Instance.image.DOColor(new Color(1, 1, 1, 1), 0.3f);
                yield return new WaitForSeconds(0.5f);
                GameForm.Instance.image.transform.DOScale(new Vector3(2f, 2f, 2f), 0f);
                GameForm.Instance.image.DOColor(new Color(1, 1, 1, 0), 0f);
            }
            isStart = true;
            GameForm.Instance.countDown.gameObject.SetActive(false);
        }

        void Update()
        {
            //不在单挑、播放特效、游戏未开始时不走
            if (!GameController.Instance.isDanTiao)
            {
                return;
            }
            if (GameController.Instance.IsPlayingEffect())
            {
                return;
            }
            if (!isStart)
            {
                return;
            }

            for (int i = 0; i < cmdList.Count; i++)
            {
                var trfm = cmdList[i];
                trfm.Translate(Vector3.down * fallSpeed * Time.deltaTime);
                // An icon that falls to y -612 counts as missed: the enemy attacks and the icon is
                // pooled, and i-- keeps the loop from skipping the next element after removal.
                if (trfm.localPosition.y <= -612)
                {
                    int index = isRightPos_Cmd(trfm) ? 1 : 0;
                    emyInfo.StateToAttackReay(0);

                    cmdList.Remove(trfm);
                    GameEntry.MyObjectPool.Unspawn($"cmd_{index}", trfm.gameObject);
                    i--;
                }
            }



            if (timeCd <= 0)
            {
                timeCd = timeCdMax;
                // Random.Range with int bounds excludes the maximum, so index is 0 or 1. Index 0
                // spawns at x -80 and index 1 at x 80, and both start at y -295.
                int index = UnityEngine.Random.Range(0, 2);
                var obj = GameEntry.MyObjectPool.Spawn($"cmd_{index}", () => { return Instantiate(cmd_Prefabs[index]); }, transform);
                // Alpha is reset because playerAttack fades icons to 0 before returning them to
                // the pool.
                obj.GetComponent<Image>().color = new Color(1, 1, 1, 1);
                var rt = obj.GetComponent<RectTransform>();
                // Moving the new icon to first sibling draws it behind the older icons.
                rt.SetAsFirstSibling();
                rt.localPosition = new Vector3(index == 0 ? -80 : 80, -295);
                rt.localScale = new Vector3(0.9f, 0.9f, 1);
                cmdList.Add(rt);
            }

            timeCd -= Time.deltaTime;


            // Enemy death is checked before player death, so if both reach zero in one frame only
            // the enemy's branch runs.
            if (emyInfo.HP <= 0)
            {
                Player.Instance.PlayEffectAnim("dantiaoWin", true, Player.Instance.transform.position);
                EndDanTiao();
                GameController.Instance.KillAllEnemys();
            }
            else if (Player.Instance.HP <= 0)
            {
                EndDanTiao();
            }

        }

        public void playerAttack(bool isRightAtk)
        {
            // With no icon on screen, any press is treated as a miss and triggers an enemy attack.
            if (cmdList.Count == 0)
            {
                emyInfo.StateToAttackReay(0);
                return;
            }
            // Index 0 is the earliest spawned icon, and since all icons fall at the same speed it
            // is also the lowest one.
            var trfm = cmdList[0];
            var isRight_cmd = isRightPos_Cmd(trfm);
            if (isRight_cmd == isRightAtk)
            {
                // The icon is removed right away so the next press targets the following icon
                // while this one animates; it goes back to the pool only after the 0.3 s fade
                // ends.
                cmdList.Remove(trfm);
                trfm.DOScale(1.5f, 0.3f);
                trfm.GetComponent<Image>().DOFade(0, 0.3f).OnComplete(() =>
                {
                    int index = isRight_cmd ? 1 : 0;
                    GameEntry.MyObjectPool.Unspawn($"cmd_{index}", trfm.gameObject);
                });

                Player.Instance.StateToAttackReady(emyInfo.isRightPos, emyInfo);
            }
            else
            {
                emyInfo.StateToAttackReay(0);
            }
        }

        bool isRightPos_Cmd(RectTransform cmdRect)
        {
            // True when the name starts with "cmd1(Clone)", which maps to pool key index 1. Spawn
            // and unspawn keys only agree if cmd_Prefabs[1] is the prefab named cmd1.
            return cmdRect.name.IndexOf("cmd1(Clone)") == 0;
        }
    }
}
