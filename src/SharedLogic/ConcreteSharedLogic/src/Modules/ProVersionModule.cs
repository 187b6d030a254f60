/*
 * Gives the starter gift once per saved state. The first GetStartGift call mails every possible
 * drop of each drop id listed in the "SpecialOfferStarterPack" offer, sets the sent flag and
 * returns true. Later calls return false without mailing anything.
 */
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using MessagePack;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    [MessagePackObject]
    public class ProVersionState
    {
        [Key(0)] 
        public bool StartGiftSended;
    }

    public class ProVersionModule : ModuleBase<ProVersionState>
    {
        public ProVersionModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        public bool GetStartGift()
        {
            // The flag is saved with the state, so the gift is not sent twice for the same state.
            if (State.StartGiftSended)
            {
                return false;
            }

            var mail = SharedLogic.Get<MailStorageModule>();
            // First throws InvalidOperationException if no offer has this id.
            var specialOfferConfig = global::ConcreteSharedLogic.src.Items.Definitions.GetAll<SpecialOfferConfig>()
                .First(s => s.Id == "SpecialOfferStarterPack");

            for (int i = 0; i < specialOfferConfig.DropId.Length; i++)
            {
                var dropId = specialOfferConfig.DropId[i];
                // Uses every possible drop, not a random roll, so the gift contains all drop
                // entries.
                foreach (var dropObj in SharedLogic.Get<DropModule>().GetAllPossibleDrop(dropId))
                {
                    mail.AddItem(dropObj.Id, dropObj.Count, "ProVersionGift",false, -1);
                }
            }
            // Set only after all items are mailed.
            State.StartGiftSended = true;
            return true;
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new ProVersionState
            {
                StartGiftSended = false
            };
        }
    }
}
