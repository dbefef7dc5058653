// Stand-in for Microsoft.Xna.Framework.GamerServices, the console's sign-in and marketplace
// service, which is not rebuilt here. Nobody is signed in, the marketplace always answers
// unpaid (trial mode), and the storage device selector completes at once with the one
// storage device of stubs/Storage.cs.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public static class Guide
    {
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// The marketplace licence check: the game is never bought here.
        /// </summary>
        public static bool IsTrialMode
        {
            get { return true; }
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            TaskCompletionSource<StorageDevice> selection = new TaskCompletionSource<StorageDevice>(state);
            selection.SetResult(new StorageDevice());
            if (callback != null)
                callback(selection.Task);
            return selection.Task;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }
    }

    public class Gamer
    {
        public string Gamertag;

        static ReadOnlyCollection<SignedInGamer> signedInGamers = new ReadOnlyCollection<SignedInGamer>(new List<SignedInGamer>());

        public static ReadOnlyCollection<SignedInGamer> SignedInGamers
        {
            get { return signedInGamers; }
        }
    }

    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex;
    }
}
