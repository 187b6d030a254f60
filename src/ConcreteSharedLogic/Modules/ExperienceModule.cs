/*
 * Tracks a player's experience points and derives the level from experience definitions.
 * AfterSetState builds a level-to-threshold map from every ExperienceDef and caches the current
 * level, and all level queries read that map. The two adding methods raise XP and push an
 * XPUpdateEvent. CheckForNewLevel then compares the new level with the cached one to emit level-up
 * events and reset player stats.
 */
namespace ConcreteSharedLogic.Modules
{
    using System;
    using System.Collections.Generic;
    using MessagePack;
    using SharedLogic;
    using SharedLogic.Core;
    using SharedLogic.SharedLogic.src.Core;
    using SharedLogic.ConcreteSharedLogic.src.Items;
    using ConcreteSharedLogic.src.Items;

    [MessagePackObject]
    public class Experience
    {
        [Key(0)]
        public SafeFloat XP;

        [Key(1)]
        public long LastExpGettingTime;
    }

    public class ExperienceModule : ModuleBase<Experience>
    {
        public ExperienceModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        private int _currentLevel;
        private List<ExperienceDef> _experience;
        /// <summary>
        /// Maps each level number to its absolute XP threshold. It is filled only in AfterSetState,
        /// so level queries need state to be set first.
        /// </summary>
        private Dictionary<int, int> _lvlToExpMap;

        public float GetXP() => State.XP.Value;

        public long GetLastTimestamp() => State.LastExpGettingTime;
        
        /// <summary>
        /// Walks up from level 1 and stops at the first missing level or the first threshold above
        /// current XP. Example: thresholds {1:0, 2:100, 3:250} with 120 XP give level 2. With no
        /// level-1 entry the result is 0.
        /// </summary>
        public int GetLvl()
        {
            var currentLvl = 0;
            for (int lvlCounter = 1; lvlCounter < int.MaxValue; lvlCounter++)
            {
                if (!_lvlToExpMap.ContainsKey(lvlCounter) || _lvlToExpMap[lvlCounter] > State.XP.Value)
                    break;

                currentLvl = lvlCounter;
            }

            return currentLvl;
        }

        public bool IsMaxLvl()
        {
            if (!_lvlToExpMap.ContainsKey(GetLvl() + 1))
            {
                return true;
            }

            return false;
        }

        public int XpForLevel(int lvl)
        {
            if (!_lvlToExpMap.ContainsKey(lvl))
            {
                throw new ArgumentOutOfRangeException(nameof(lvl));
            }

            return _lvlToExpMap[lvl];
        }

        /// <summary>
        /// Returns the absolute threshold of the next level, not the XP still needed, or -1 at the
        /// top level.
        /// </summary>
        public int ExpToNextLvl()
        {
            var currentLvl = GetLvl();
            if (!_lvlToExpMap.ContainsKey(currentLvl + 1))
            {
                return -1;
            }

            return _lvlToExpMap[currentLvl + 1];
        }

        protected override void AfterSetState()
        {
            base.AfterSetState();

            _experience = Definitions.GetAll<ExperienceDef>();

            _lvlToExpMap = new Dictionary<int, int>();

            foreach (var exp in _experience)
            {
                // A level that appears twice in the definitions makes Dictionary.Add throw.
                _lvlToExpMap.Add(exp.Lvl, exp.XpAbs);
            }

            // The map must be filled before this call, since GetLvl reads it.
            _currentLevel = GetLvl();
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new Experience
            {
                XP = new SafeFloat()
            };
            State.XP.Value = 0f;
        }

        /// <summary>
        /// Unlike AddExp, this also stamps the time of the gain and does not check for the top
        /// level or a negative count.
        /// </summary>
        internal void AddXPByReason(int count)
        {
            State.XP.Value += count;
            State.LastExpGettingTime = SharedTime.GetTimestamp(true);
            
            SharedLogic.EventManager.PushEvent(new XPUpdateEvent());

            CheckForNewLevel();
        }

        [SharedLogicCommand]
        internal void AddExp(int counter)
        {
            if (counter < 0)
            { return; }

            //у нас кончились уровни
            if(ExpToNextLvl()==-1)
            { return; }
            
            State.XP.Value += counter;

            SharedLogic.EventManager.PushEvent(new XPUpdateEvent());

            CheckForNewLevel();
        }

        private void CheckForNewLevel()
        {
            int newLevel = GetLvl();

            if (newLevel != _currentLevel)
            {
                // Pushes one LevelUpEvent per level gained, so going from 2 to 5 pushes three.
                // When the level did not rise, the loop runs zero times but stats are still reset.
                for (int i = 0; i < (newLevel - _currentLevel); i++)
                {
                    SharedLogic.EventManager.PushEvent(new LevelUpEvent());
                }

                SharedLogic.Get<PlayerStatsModule>().Reset();
                _currentLevel = newLevel;
            }
        }
    }
}
