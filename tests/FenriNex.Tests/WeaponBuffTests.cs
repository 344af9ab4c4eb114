using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;
using static FenriNex.Tests.Game;

namespace FenriNex.Tests
{
    /// <summary>Weapons, thrown items and buffs, played in levels 2, 3 and 4.</summary>
    public class WeaponBuffTests
    {
        static Player Hero => Player.Instance;

        /// <summary>Enters the level by its slot on the level map.</summary>
        static Game Enter(int level)
        {
            var game = new Game(settings: "{\"Setting.NickName\":\"阿狼\",\"Setting.UserRegisterTime\":\"2024-01-01 10:00\",\"Setting.LevelCurrent\":\"4\"}");
            game.Click("MenuForm/btnKaishiYX");
            game.Wait(0.5f);
            game.Click("slot (" + level + ")/slotLight");
            game.Wait(0.5f);
            return game;
        }

        static Enemy Foe(int id) => GameController.Instance.enemyList.SelectMany(a => a).FirstOrDefault(a => a.enemyCfg.Id == id && a.HP > 0);

        static float Dist(Component c) => Mathf.Abs(c.transform.position.x - Hero.transform.position.x);


        /// <summary>Taps the key, then lets the hero's dash and strike end.</summary>
        static void Tap(KeyCode key, float wait = 0.3f)
        {
            Host.Key(key);
            Host.Wait(wait);
        }

        /// <summary>Once the enemy comes within the distance, taps its side; gives the enemy.</summary>
        static Enemy Strike(int id, float within = 3, float wait = 0.3f)
        {
            Until(() => Foe(id) != null && Dist(Foe(id)) <= within);
            var foe = Foe(id);
            Tap(foe.isRightPos ? KeyCode.D : KeyCode.A, wait);
            return foe;
        }

        [Fact]
        public void WeaponIsDroppedPickedUpUsedAndThrown()
        {
            using var game = Enter(2);
            Strike(3);
            Strike(3);   // its death drops the sword where the hero stands
            Assert.Equal(1, Hero.weaponEquip.WeaponCfg.Id);
            Assert.Equal(2, Hero.weaponEquip.LeftUseCount);
            Assert.Equal(Globe.DistancePlayerAttack + 0.5f, Hero.disAttak);

            // Past the bare reach, and its 2 HP go in one strike; it drops the throwing knives.
            Until(() => Foe(16) != null && Dist(Foe(16)) <= 3.6f);
            Assert.True(Dist(Foe(16)) > Globe.DistancePlayerAttack);
            var foe = Strike(16, 3.6f);
            Assert.Equal(0, foe.HP);
            Until(() => Hero.weaponEquip?.WeaponCfg.Id == 2);

            float x = Hero.transform.position.x;
            for (int uses = 3; uses > 0; uses--)
            {
                Assert.Equal(uses, Hero.weaponEquip.LeftUseCount);
                foe = Strike(uses == 2 ? 2 : 1, 5, 0);
                Assert.Contains(GameController.Instance.FlyItemList, a => a.IsPlayers && a.FlyItemCfg.Id == (uses == 1 ? 3 : 2));
                Until(() => foe.HP == 0);
            }
            Assert.Equal(x, Hero.transform.position.x);
            Assert.Null(Hero.weaponEquip);
            Assert.Equal(Globe.DistancePlayerAttack, Hero.disAttak);

            // A sword taken while the knives are still held ends their reach.
            new WeaponEquip(GameEntry.DataTable.GetWeaponCfg(2)).AddToTarget(Hero);
            Host.Step();
            new WeaponEquip(GameEntry.DataTable.GetWeaponCfg(1)).AddToTarget(Hero);
            Host.Step();
            Assert.Equal(Globe.DistancePlayerAttack + 0.5f, Hero.disAttak);
        }

        static FlyItem Thrown()
        {
            Until(() => GameController.Instance.FlyItemList.Any(a => !a.IsPlayers && Dist(a) < 1.5f));
            return GameController.Instance.FlyItemList.Single();
        }

        [Fact]
        public void ThrownItemsAreDodgedReflectedTurnedAndTakenAsAWeapon()
        {
            using var game = Enter(3);
            var items = GameController.Instance.FlyItemList;
            Thrown();
            Tap(KeyCode.D);   // dodged: it is gone
            Assert.Empty(items);

            // Reflected: the hero's now, it flies on and fells the enemy coming from behind.
            var item = Thrown();
            Tap(KeyCode.D);
            Assert.True(item.IsPlayers);
            Assert.False(item.IsRightFly);
            Until(() => GameController.Instance.scoreKill == 1);

            // Turned: thrown from the left, it flies back and fells the enemy behind the thrower.
            item = Thrown();
            Assert.True(item.IsRightFly);
            Tap(KeyCode.A);
            Assert.True(item.IsPlayers);
            Assert.False(item.IsRightFly);
            Until(() => GameController.Instance.scoreKill == 2);

            Thrown();
            Tap(KeyCode.D);   // taken as the hero's weapon
            Assert.Empty(items);
            Assert.Equal(2, Hero.weaponEquip.WeaponCfg.Id);
            Assert.Equal(5, Hero.HP);
        }

        [Fact]
        public void DroppedBuffsReachHealShieldFreezeFightBackAndDamageAll()
        {
            using var game = Enter(4);
            Strike(10);   // reach: no limit
            Assert.Contains("buffName", game.Show());
            Until(() => Foe(2) != null && Dist(Foe(2)) < 6);
            Assert.True(Dist(Foe(2)) > Globe.DistancePlayerAttack + 2);
            Assert.Equal(0, Strike(2, 6).HP);

            Until(() => Hero.HP == 4);
            Strike(1);
            Strike(11);   // heal
            Assert.Equal(5, Hero.HP);

            Strike(8);    // shield: two hits
            var shield = Hero.BuffList.OfType<BuffShield>().Single();
            Hero.AddAndStartBuff(new BuffShield(10, 2));   // a second shield: ten seconds from now
            Assert.Equal(10f, shield.KeepTime - shield.AliveTime, 3);
            Assert.Single(Hero.BuffList.OfType<BuffShield>());
            var other = Foe(1);
            Strike(9);    // freeze: the others' time runs at a fifth
            Host.Wait(0.5f);
            Assert.Equal(0.2f, other.timeScale, 3);
            Until(() => shield.LeftUseCount == 1);
            Assert.Equal(5, Hero.HP);
            Strike(1);

            Strike(12);   // fight-back: the striker gets the hit
            other = Foe(1);
            Until(() => other.HP == 0);
            Assert.Equal(5, Hero.HP);
            Until(() => Foe(2) != null && Foe(14) != null);
            other = Foe(2);
            var switcher = Foe(14);
            Strike(13);   // damage to every other enemy: the side switcher's one hit sends it over
            Assert.Equal(0, other.HP);
            Assert.Equal(2, switcher.HP);
            Assert.False(switcher.isRightPos);
            Assert.DoesNotContain("Collection was modified", game.Log);
        }
    }
}
