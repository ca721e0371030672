/*
 * Tests the data layer: loading the bundled and player tables, values kept in mixed form and read
 * with GetMix, and the encrypted save and reload. It also covers statistics, summed equipment,
 * hero and monster level data, and a missing bundled file. Game.LoadData gives freshly loaded
 * tables. Game.ClearTables followed by FileControl.Init reloads them from the saved file, and that
 * is how each round-trip test shows state surviving a save. Bundled reads a raw row from a
 * Resources JSON file, to compare with what loading produced.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CoreSystem;
using MiniJSON;
using UnityEngine;
using Xunit;

namespace Prirorio.Tests
{
    public class DataTests
    {
        /// <summary>
        /// Parses the TextAsset as a JSON object, takes the list under table and returns the first
        /// row whose name matches; First throws if none does.
        /// </summary>
        static Dictionary<string, object> Bundled(string path, string table, string name)
        {
            var root = Json.Deserialize(Resources.Load<TextAsset>(path).text) as Dictionary<string, object>;
            return (root[table] as List<object>).Cast<Dictionary<string, object>>().First(r => r["name"].ToString() == name);
        }

        [Fact]
        public void FirstStartLoadsEveryTableMixedUnderANewFactor()
        {
            Game.LoadData();

            // The factor is drawn in 1..99, and the factor stored on the player decodes back to
            // the same value.
            Assert.InRange(FileControl.RandomFactor, 1, 99);
            Assert.Equal(FileControl.RandomFactor, Player.GetRandomFactor(PrirorioDic.player.RandomFactor));
            Assert.Equal(500, PrirorioDic.player.Coin.GetMix());
            Assert.Equal(new[] { "hero1", "hero2" }, PrirorioDic.player.GointoHeroes);
            // The first loop checks the invariant tables and the second the player tables in dic;
            // each must have at least one row.
            foreach (string table in new[] { "volunteer", "sniper", "engineer", "commando", "equip", "goods", "achievement", "talk", "upgrade", "monster", "skill" })
            {
                Assert.NotEmpty(PrirorioDic.invariant[table]);
            }
            foreach (string table in new[] { "player", "hero", "chapter", "section", "equipLevel", "usableGoods", "atEquip", "shopStatistics", "talentUnlock", "achievementUnlock", "skillLevel" })
            {
                Assert.NotEmpty(PrirorioDic.dic[table]);
            }

            var monster = (MonsterData)PrirorioDic.GetInvariantData("monster", "soldier");
            Assert.Equal(8f, monster.LookDis.GetMix());
            Assert.Equal(80, monster.Hp.GetMix());
            var skill = (SkillData)PrirorioDic.GetInvariantData("skill", "skill11");
            Assert.Equal(3f, skill.AdditionalValues[0].GetMix());
            Assert.Equal(8f, skill.UseR.GetMix());
            var equip = (EquipData)PrirorioDic.GetInvariantData("equip", "weapon10004");
            // The weapon's range is compared with the raw bundled JSON rather than with a fixed
            // number.
            Assert.Equal(System.Convert.ToSingle(Bundled("Battle/Data/Invariant/equip", "equip", "weapon10004")["dis"]), equip.Dis.GetMix());
            Assert.Equal(2, ((UsableGoodsData)PrirorioDic.GetData("usableGoods", "prop1")).Count.GetMix());
        }

        [Fact]
        public void SaveAndReloadGiveBackTheSameStateAndTheFileIsEncrypted()
        {
            Game.LoadData();
            PrirorioDic.player.Coin = 777.SetMix();
            PrirorioDic.player.MapId = 3;
            ((HeroData)PrirorioDic.GetData("hero", "hero2")).Level = 5.SetMix();
            AtEquip.SetEquipName("sniper", "helmet", "helmet1");
            PrirorioDic.AddStatisticsValue("coin", "gain", 40);
            int factor = FileControl.RandomFactor;
            // The whole of dic, serialised before saving, is the reference that the reload must
            // match exactly.
            string before = Json.Serialize(PrirorioDic.dic);

            PrirorioDic.SaveEncryptFile();
            string saved = File.ReadAllText(PathManager.encryptPath);
            // The saved text does not parse as JSON and does not show a hero name in plain text.
            Assert.Null(Json.Deserialize(saved));
            Assert.DoesNotContain("hero1", saved);

            Game.ClearTables();
            FileControl.Init();

            // The reload must bring back the same random factor along with every changed value.
            Assert.Equal(factor, FileControl.RandomFactor);
            Assert.Equal(before, Json.Serialize(PrirorioDic.dic));
            Assert.Equal(777, PrirorioDic.player.Coin.GetMix());
            Assert.Equal(3, PrirorioDic.player.MapId);
            Assert.Equal(5, ((HeroData)PrirorioDic.GetData("hero", "hero2")).Level.GetMix());
            Assert.Equal(40, PrirorioDic.GetStatisticsValue("coin", "gain"));
        }

        [Fact]
        public void ConditionValuesSurviveRepeatedSaves()
        {
            Game.LoadData();
            PrirorioDic.SaveEncryptFile();
            // Together with the first save this makes three saves and two reloads, after which the
            // unlock condition values must still read 3 and 1.
            for (int i = 0; i < 2; i++)
            {
                Game.ClearTables();
                FileControl.Init();
                PrirorioDic.SaveEncryptFile();
            }

            Assert.Equal(3, ((ChapterData)PrirorioDic.GetData("chapter", "chapter2")).UnlockCondValue[0].GetMix());
            Assert.Equal(1, ((SectionData)PrirorioDic.GetData("section", "section2")).UnlockCondValue[0].GetMix());
        }

        [Fact]
        public void ASaveWhoseSectionLacksAFieldLoadsTheBundledSections()
        {
            Game.LoadData();
            PrirorioDic.SaveEncryptFile();
            // In the decrypted save, each section row is a JSON string inside the section object;
            // dropping rewardValues from section2 and re-encrypting gives a save with an
            // incomplete row.
            var root = Json.Deserialize(FileControl.DecryptFile(PathManager.encryptPath)) as Dictionary<string, object>;
            var sections = root["section"] as Dictionary<string, object>;
            var entry = Json.Deserialize(sections["section2"].ToString()) as Dictionary<string, object>;
            entry.Remove("rewardValues");
            sections["section2"] = Json.Serialize(entry);
            FileControl.EncryptFile(PathManager.encryptPath, Json.Serialize(root));

            Game.ClearTables();
            FileControl.Init();
            // On reload section2 still has its condition value from the bundled sections, and
            // other tables such as skillLevel still load.
            Assert.Equal(1, ((SectionData)PrirorioDic.GetData("section", "section2")).UnlockCondValue[0].GetMix());
            Assert.NotEmpty(PrirorioDic.dic["skillLevel"]);
        }

        [Fact]
        public void StatisticsAddAndOverwrite()
        {
            Game.LoadData();
            PrirorioDic.AddStatisticsValue("kill", "soldier", 2);
            // Add accumulates, so 2 then 3 gives 5; Save overwrites with 1; a key that was never
            // set reads 0.
            PrirorioDic.AddStatisticsValue("kill", "soldier", 3);
            Assert.Equal(5, PrirorioDic.GetStatisticsValue("kill", "soldier"));
            PrirorioDic.SaveStatisticsValue("kill", "soldier", 1);
            Assert.Equal(1, PrirorioDic.GetStatisticsValue("kill", "soldier"));
            Assert.Equal(0, PrirorioDic.GetStatisticsValue("kill", "camera"));
        }

        [Fact]
        public void EquippingASlotChangesTheEquipmentInfo()
        {
            Game.LoadData();
            // weapon10001 at intensify 1: damage 10, aspd 0.5, dis 1.
            EquipInfo weapon = AtEquip.GetEquipInfo("commando", "weapon");
            Assert.Equal(10, weapon.Damage.GetMix());
            Assert.Equal(0, AtEquip.GetAllEquipInfo("commando").Hp.GetMix());

            // Adding shoe1 puts hp 30 into the total while the weapon's damage 10 and range 1
            // stay, so GetAllEquipInfo adds up every equipped slot.
            AtEquip.SetEquipName("commando", "shoe", "shoe1");
            Assert.Equal(30, AtEquip.GetEquipInfo("commando", "shoe").Hp.GetMix());
            EquipInfo all = AtEquip.GetAllEquipInfo("commando");
            Assert.Equal(30, all.Hp.GetMix());
            Assert.Equal(10, all.Damage.GetMix());
            Assert.Equal(1f, all.Dis.GetMix());
        }

        [Fact]
        public void HeroDataIsTheClassRowOfTheHeroLevel()
        {
            Game.LoadData();
            // The number picks the class table, so 2 gives SniperData named 2 with hp 90 and 1
            // gives CommandoData.
            HeroUpgradeData sniper = PrirorioDic.GetHeroData(2);
            Assert.IsType<SniperData>(sniper);
            Assert.Equal("2", sniper.Name);
            Assert.Equal(90, sniper.Hp.GetMix());
            Assert.IsType<CommandoData>(PrirorioDic.GetHeroData(1));
        }

        [Fact]
        public void MonsterStatsGrowWithLevelByTheDifficultyStep()
        {
            Game.LoadData();
            var soldier = (MonsterData)PrirorioDic.GetInvariantData("monster", "soldier");
            PrirorioDic.player.Difficulty = 2;
            // At difficulty 2, level 3 adds 20 hp and 4 damage per level to the base 80 and 8,
            // giving 140 and 20; at difficulty 1 only 10 hp per level is added, giving 110.
            Assert.Equal(80 + 20 * 3, soldier.Hp.GetMonsterHPMix(soldier, 3));
            Assert.Equal(8 + 4 * 3, soldier.Damage.GetMonsterDamageMix(soldier, 3));
            PrirorioDic.player.Difficulty = 1;
            Assert.Equal(80 + 10 * 3, soldier.Hp.GetMonsterHPMix(soldier, 3));
        }

        [Fact]
        public void AMissingBundledFileIsReportedAndTheRestLoads()
        {
            Game.Reset();
            var errors = new List<string>();
            Application.LogCallback log = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
            Application.logMessageReceived += log;
            try
            {
                // A path with no bundled file is registered before Init; the load must log an
                // error naming it and still fill the talk table.
                Talk.AddInvariant(PathManager.invariantPath + "nothing");
                FileControl.Init();
            }
            finally
            {
                // The log callback is removed in finally, so it cannot collect errors from later
                // tests even when Init throws.
                Application.logMessageReceived -= log;
            }
            Assert.Contains(errors, e => e.Contains("Invariant/nothing"));
            Assert.NotEmpty(PrirorioDic.invariant["talk"]);
        }
    }
}
