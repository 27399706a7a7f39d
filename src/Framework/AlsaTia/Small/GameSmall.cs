/*
 * Runs a round-based single-player game session on top of GameBase. _Init reads place ids and
 * scheduled fights from config and gathers the GameSystem components. _Start clears stats,
 * restores or creates the player, starts the systems, begins autosaving every two seconds and
 * starts music. Each NextRound advances the round counter, moves the player to a place, checks
 * scheduled fights and lets every system run its per-round update, all inside one EventLog block.
 * Progress is kept as one JSON string under "rec" plus a slot number in Record, and systems are
 * matched to saved entries by list position, so their order must not change between runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Framework.AlsaTia.Small
{
    public class GameSmall : GameBase
    {
        /// <summary>
        /// Replaced with a new object by Load and by _InitPlayer, so references taken before either
        /// call still point to the old role.
        /// </summary>
        public Role player;
        /// <summary>
        /// Filled in _Init from the keys of the "place" config object; NextRound picks from it at
        /// random, so it must not be empty when a round starts without a given place.
        /// </summary>
        public List<string> placeIds;
        public Place place;
        string placeId;
        /// <summary>
        /// Index into fightAppoint of the current scheduled fight; NextFight stops it at the last
        /// index and _Reset sets it back to 0.
        /// </summary>
        int curFight;
        List<GameSystem> systems;
        /// <summary>
        /// Money added to a fresh player when loading a saved record throws; it is also the amount
        /// shown in text 2057.
        /// </summary>
        public int errorBonusMoney = 10000;
        /// <summary>
        /// One entry of the "fight" config: at round roundAppoint the player is challenged by one
        /// of the ';'-separated role ids in role, and roundFight is passed to Role.Appoint with the
        /// chosen role.
        /// </summary>
        public class FightAppoint
        {
            public int roundAppoint;
            public int roundFight;
            public string role;
        }
        
        /// <summary>
        /// Lets slot 0 be cleared by hand from the Unity inspector's context menu.
        /// </summary>
        [ContextMenu("ClearRecord")]
        public void _ClearRecord()
        {
            ClearRecord();
        }
        /// <summary>
        /// Named counters such as "win", "lose" and "poison", read in _Over; GetStat treats a
        /// missing key as 0.
        /// </summary>
        List<FightAppoint> fightAppoint = new List<FightAppoint>();
        Dictionary<string, int> stats = new Dictionary<string, int>();
        /// <summary>
        /// Starts at -1 so that the first NextRound makes it 0.
        /// </summary>
        public int round = -1;
        /// <summary>
        /// Writes the whole session as one JSON object and stores its text under "rec" plus the
        /// slot, so Save(0) uses key "rec0"; Load reads the same field names back.
        /// </summary>
        public void Save(int i = 0)
        {
            JsonObject root = new JsonObject();
            JsonObject json = new JsonObject();
            player.Serialize(json);
            root["player"] = json;
            JsonArray array = new JsonArray();
            root["placeIds"] = array;
            foreach (string id in placeIds)
            {
                array.Add(id);
            }
            json = new JsonObject();
            place.Serialize(json);
            root["place"] = json;
            root["placeId"] = placeId;
            root["round"] = round;
            root["curFight"] = curFight;
            array = new JsonArray();
            root["system"] = array;
            foreach (GameSystem sys in systems)
            {
                json = new JsonObject();
                sys.Serialize(json);
                array.Add(json);
            }

            json = new JsonObject();
            root["stats"] = json;
            foreach (var kv in stats)
            {
                json[kv.Key] = kv.Value;
            }

            string d = root.ToString();
            string key = "rec" + i.ToString();
            Record.Set(key, d);
        }
        /// <summary>
        /// Returns true after restoring a saved session. An empty or missing record instead creates
        /// a fresh player through _InitPlayer, which also advances one round, and returns false.
        /// Malformed data throws, and InitPlayer catches that.
        /// </summary>
        public bool Load(int i = 0)
        {
            string d = Record.Get("rec" + i.ToString(), string.Empty);
            if (d.Length > 0)
            {
                JsonObject root = JSON.DeserializeObject<JsonObject>(d);
                player = new Role();
                player.Deserialize(string.Empty, (JsonObject)root["player"]);
                JsonArray array = (JsonArray)root["placeIds"];
                // The config-built list is replaced by the saved one, so a resumed game keeps the
                // places it was saved with.
                placeIds.Clear();
                foreach (var o in array)
                {
                    string s = o.AsString();
                    placeIds.Add(s);
                }
                array = (JsonArray)root["system"];
                for (int index = 0; index < array.Count; index++)
                {
                    // Saved entries beyond the current number of systems are skipped, and systems
                    // with no saved entry keep their current state.
                    if (index < systems.Count)
                        systems[index].Deserialize(string.Empty, (JsonObject)array[index]);
                }
                
                place = new Place();
                place.Deserialize(string.Empty, (JsonObject)root["place"]);
                placeId = root["placeId"].AsString();
                round = root["round"].AsInt();
                curFight = root["curFight"].AsInt();

                JsonObject obj = (JsonObject)root["stats"];
                foreach (var kv in obj)
                {
                    // Saved counters overwrite matching keys without removing others; _Start
                    // clears stats before InitPlayer runs, so a resumed game starts from the saved
                    // counters only.
                    stats[kv.Key] = kv.Value.AsInt();
                }
                return true;
            }
            else
                _InitPlayer();
            
            return false;
        }
        public void ClearRecord(int i = 0)
        {
            string key = "rec" + i.ToString();
            // An empty string is stored, which Load treats the same as having no record.
            Record.Set(key, string.Empty);
        }
        public void SaveCurrent()
        {
            // Called every two seconds by InvokeRepeating from _Start; once the game is over it
            // erases the slot instead, so a finished game is not resumed.
            if (!Over)
            {
                Save();
            }
            else
            {
                ClearRecord();
            }
        }
        static VoidDelegate fs;
        void InitPlayer()
        {
            try
            {
                Load();
                player.IsPlayer = true;
            }
            catch(System.Exception e)
            {
                // Any exception from Load, including a failed cast on malformed JSON, discards the
                // record and builds a new player, who then receives errorBonusMoney after the
                // dialog is shown.
                ClearRecord();
                Debug.LogErrorFormat("init player failed:{0}", e.Message);
                Debug.LogWarning(e.StackTrace);
                _InitPlayer();
                UIDialog.ShowDialog1(G.F(2057, errorBonusMoney));
                player.Money += errorBonusMoney;
            }
        }
        void _InitPlayer()
        {
            // Creates the player role from id "-2", sets both ad counters to 3 and calls NextRound
            // with no place, so the new player begins at a random place.
            player = BaseObject.Create<Role>("-2");
            player.IsPlayer = true;
            App.Data.SetAdsTimes(AdsType.Inter, 3);
            App.Data.SetAdsTimes(AdsType.Video, 3);
            NextRound();
        }

        public string PlaceId
        {
            get { return placeId; }
            set { SetPlaceId(value); }
        }
        void SetPlaceId(string id)
        {
            placeId = id;
            place = BaseObject.Create<Place>(id);
        }
        /// <summary>
        /// With an empty place a random id from placeIds is used; passing a place also ages the
        /// player by one. Example: round -1 with NextRound() becomes round 0 at a random place with
        /// age unchanged.
        /// </summary>
        public void NextRound(string place = "")
        {
            round++;
            if (place.Length == 0)
            {
                place = placeIds[Common.RandomValue(placeIds.Count)];
            }
            else
                player.Age++;
            PlaceId = place;

            player.RoundAppointValue = -1;
            EventLog.Begin();
            string name = G.F(2001, this.place.Name);
            EventLog.Log(name, G.S(2002));
            player.UpdateThingRound();
            // Fights are checked before systems update, and the next_round event carries the new
            // round number before the event log block is closed.
            CheckFight();
            UpdateRoundSystem();
            Common.EmitEvent("next_round", round);
            EventLog.End();
        }
        /// <summary>
        /// curFight only advances while another entry exists, so after the last scheduled fight it
        /// stays on the last one; with newRound true it then checks at once whether that entry's
        /// appointment round is the current round.
        /// </summary>
        public void NextFight(bool newRound = true)
        {
            if(curFight + 1 < fightAppoint.Count)
            {
                curFight += 1;
            }
            if(newRound)
                CheckFightAppoint();
        }
        /// <summary>
        /// Entries are added in config order, so list position is the fight sequence that curFight
        /// walks through.
        /// </summary>
        void InitFight()
        {
            JsonObject json = App.Config.GetJson("fight");
            for (int i = 0; i < json.Count; i++)
            {
                JsonObject j = (JsonObject)json[i];
                FightAppoint a = new FightAppoint();
                a.roundAppoint = j["round_appoint"].AsInt();
                a.roundFight = j["round_fight"].AsInt();
                a.role = j["role"].AsString();
                fightAppoint.Add(a);
            }
        }
        /// <summary>
        /// First offers the current scheduled appointment, then fights every appointment not yet
        /// fought whose round has come. A result of 0 moves on to the next scheduled fight; any
        /// other result ends the game with reason "fight".
        /// </summary>
        void CheckFight()
        {
            CheckFightAppoint();
            List<RoleAppoint> appoints = player.GetAppointsExcept(int.MaxValue);
            for (int i = 0; i < appoints.Count; i++)
            {
                RoleAppoint ra = appoints[i];
                if (!ra.Fighted && round >= ra.round)
                {
                    var result = player.FightAppointed(ra);
                    if(result == 0)
                        NextFight();
                    else
                    {
                        //failed
                        GameBase.active.GameOver("fight");
                    }
                }
            }
        }
        /// <summary>
        /// Needs fightAppoint to be non-empty. It acts only when round equals roundAppoint exactly,
        /// so a round that has already passed is not offered again. Example: role "a;b;c" picks one
        /// of the three ids at random.
        /// </summary>
        void CheckFightAppoint()
        {
            FightAppoint fa = fightAppoint[curFight];
            if(round == fa.roundAppoint)
            {
                string[] roleIds = fa.role.Split(';');
                string id = roleIds[Common.RandomValue(roleIds.Length)];
                RoleSystem rs = RoleSystem.active;
                Role r = rs.GetRole(id);
                string appoint = player.Appoint(r, fa.roundFight);
                // An empty string from Appoint is logged as a bad event; otherwise the returned
                // text is shown in a dialog.
                if (appoint.Length == 0)
                {
                    var name = G.F(2031, r.Name);
                    EventLog.Bad(name, G.S(2032));
                }
                else
                {
                    string msg = G.F(2005, r.Name, appoint);
                    UIDialog.ShowDialog1(msg, G.S(2004));
                }
            }
        }

        void InitSystem()
        {
            // GetComponentsInChildren also returns components on this object itself, and its order
            // decides which saved entry each system receives.
            systems = new List<GameSystem>(GetComponentsInChildren<GameSystem>());
        }
        void StartSystem()
        {
            foreach(var sys in systems)
            {
                sys._Start();
            }
        }
        void StopSystem()
        {
            foreach (var sys in systems)
            {
                sys._Stop();
            }
        }
        void UpdateSystem()
        {
            foreach(var sys in systems)
            {
                sys._Update();
            }
        }
        void UpdateRoundSystem()
        {
            foreach (var sys in systems)
            {
                sys._UpdateRound();
            }
        }
        /// <summary>
        /// Assumes GameBase.active is a GameSmall; a missing counter starts from 0, so
        /// AddStat("win") on an empty table stores 1.
        /// </summary>
        public static void AddStat(string k, int v = 1)
        {
            GameSmall game = (GameSmall)GameBase.active;
            int old = game.GetStat(k);
            game.SetStat(k, old + v);
        }
        public void SetStat(string k , int v)
        {
            stats[k] = v;
        }
        public int GetStat(string k)
        {
            if (stats.ContainsKey(k))
                return stats[k];
            return 0;
        }
        protected override void Init()
        {
            base.Init();
        }
        protected override void Active()
        {
            base.Active();

            Common.OnEvent("role_set_thing", OnRoleSetThing);
        }
        protected override void Remove()
        {
            base.Remove();
            Common.OffEvent("role_set_thing", OnRoleSetThing);
        }

        /// <summary>
        /// Systems get per-frame updates only after Started; Escape opens a confirm dialog whose
        /// callback quits the application.
        /// </summary>
        protected override void UpdateLogic()
        {
            base.UpdateLogic();
            if (Started)
                UpdateSystem();

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                UIDialog.ShowDialog2(4, -1, 0, null, 0, delegate
                {
                    Application.Quit();
                });
            }
        }
        protected override void _Init()
        {
            JsonObject json = App.Config.GetJson("place");
            placeIds = new List<string>(json.Keys);
            InitFight();
            InitSystem();
        }
        /// <summary>
        /// Autosave first runs 2 seconds after start and then every 2 seconds.
        /// </summary>
        protected override void _Start()
        {
            stats.Clear();
            InitPlayer();
            StartSystem();
            InvokeRepeating("SaveCurrent", 2,2);
            PlayMusic();
        }
        /// <summary>
        /// Only the music loop is cancelled here; SaveCurrent stays scheduled until _Reset or _Over
        /// cancels it.
        /// </summary>
        protected override void _Stop()
        {
            StopSystem();
            CancelInvoke("PlayMusic");
        }
        /// <summary>
        /// Resets round and curFight and erases slot 0, so the next _Start finds no record and
        /// builds a new player.
        /// </summary>
        protected override void _Reset()
        {
            base._Reset();
            curFight = 0;
            round = -1;
            ClearRecord();
            CancelInvoke("SaveCurrent");
        }
        protected override void _Over(string result)
        {
            string reason = string.Empty;
            // Any other result string leaves reason empty.
            switch(result)
            {
                case "age": reason = G.S(3027); break;
                case "health": reason = G.S(3028); break;
                case "fight": reason = G.F(3029, player.lastFighter.Name); break;
            }
            Score = player.Power;
            List<Thing> skills = player.GetThings(Thing.ThingType.Skill);
            Skill maxSkill = null;
            int maxPower = int.MinValue;
            // Keeps the skill with the highest recomputed power, counting only positive values; on
            // a tie the earlier skill stays, and with no positive skill none is named.
            foreach(var so in skills)
            {
                Skill skill = (Skill)so;
                int power = skill.UpdatePower();
                if (power > maxPower && power > 0)
                {
                    maxPower = power;
                    maxSkill = skill;
                }
            }
            string skillString = string.Empty;
            if (maxSkill != null)
                skillString = G.F(3030, maxSkill.Name);

            string equipString = string.Empty;
            List<Thing> equips = player.GetThings(Thing.ThingType.Equipment);
            if (equips != null && equips.Count > 0)
            {
                // Only the first equipped item found is named in the summary.
                foreach(var o in equips)
                {
                    Equipment equip = (Equipment)o;
                    if (equip.IsOn)
                    {
                        equipString = G.F(3031, equip.Name);
                        break;
                    }
                }
            }

            // Maps power onto the 50 text keys 4001 to 4050 in equal steps up to 1,000,000.
            // Example: power 300000 gives 300000*50/1000000 = 15, key 4016; power 1,000,000 or
            // more clamps to 49, key 4050; zero or below gives key 4001.
            int firstKey = 4001;
            int lastKey = 4050;
            int powerCap = 1000000;
            int line = lastKey - firstKey + 1;
            int pos = Mathf.Clamp(player.Power * line / powerCap, 0, line - 1);
            string powerDesc = G.S(firstKey + pos);

            int win = GetStat("win");
            int lose = GetStat("lose");
            int poison = GetStat("poison");

            //relation desc
            string relationDesc = string.Empty;
            RelationSystem rs = RelationSystem.active;
            RoleRelation rr = rs.GetRelation(player.tid);
            if(rr == null || !rr.HasRelationRoles())
                relationDesc = G.S(3032);
            else
            {
                List<string> relationRoles = new List<string>();
                int idx = 0;
                // Walks the relation types by doubling the value, so it visits only the flag
                // values from Min up to Max. idx advances even when a type has no roles, so text key
                // 3034 + idx always matches the type's position, not the count of listed entries.
                for (RoleFeel.SpeicialRelationType srt = RoleFeel.SpeicialRelationType.Min; srt <= RoleFeel.SpeicialRelationType.Max; srt = (RoleFeel.SpeicialRelationType)((int)srt * 2))
                {
                    List<string> roles = rr.GetRoles(srt);
                    if(roles.Count > 0)
                    {
                        relationRoles.Add(G.F(3034 + idx, roles.Count, RoleTools.SpeicialRelationTypeString(srt)));
                    }
                    idx++;
                }
                relationDesc = G.F(3033, string.Join(",", relationRoles.ToArray()));
            }

            string summary = G.F(3026, App.Data.UserName, player.Age, reason, skills.Count, skillString, equipString, powerDesc, player.Power, win,lose,poison,relationDesc);
            Result = summary;

            UIContainer uc = Framework.App.UI.GetContainer(UIShowLevel.Default);
            // Every dialog in the default UI container is hidden before base._Over receives the
            // summary.
            UIDialog[] dialogs = uc.transform.GetComponentsInChildren<UIDialog>();
            for (int i = 0; i < dialogs.Length; i++)
            {
                dialogs[i].Hide();
            }

            base._Over(summary);
            // The record is erased and autosave stopped, so the ended game is not loaded on the
            // next start.
            ClearRecord();
            CancelInvoke("SaveCurrent");

        }
        /// <summary>
        /// Plays track 101 plus a random offset from Common.RandomValue(6), then schedules itself
        /// again two seconds after the clip ends; cancelling first keeps only one pending call.
        /// While sound is disabled it returns early and schedules nothing.
        /// </summary>
        public void PlayMusic()
        {
            if (!Framework.App.Sound.Enabled)
                return;
            int idx = 101 + Common.RandomValue(6);
            AudioSource source = Framework.App.Sound.PlayMusic(idx, "bgm");
            float delta = source.clip.length + 2;
            CancelInvoke("PlayMusic");
            Invoke("PlayMusic", delta);
        }
        /// <summary>
        /// Ends the game with reason "age" when called.
        /// </summary>
        void TestResult()
        {
            GameBase.active.GameOver("age");
        }

        /// <summary>
        /// Handles the role_set_thing event, whose arguments are the role, the thing and, when
        /// present, an int target. Only the player with a positive target counts: a poison state
        /// adds to the "poison" counter and the money thing plays effect 7.
        /// </summary>
        void OnRoleSetThing(object[] args)
        {
            Role role = (Role)args[0];
            Thing thing = (Thing)args[1];
            if(player == role && thing != null && args.Length > 2)
            {
                int target = (int)args[2];
                if(target > 0)
                {

                    if ((thing.type & Thing.ThingType.RoleState) != 0)
                    {
                        var state = (RoleState)thing;
                        if (state.IsPoison)
                            GameSmall.AddStat("poison");
                    }
                    if(thing.tid == Thing.moneyId)
                    {
                        Framework.App.Sound.PlayEffect(7);
                    }
                }
            }
        }
    }
}
