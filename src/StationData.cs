/*
 * Describes one wash station and holds its map blip and checkpoint handles. Because it is a
 * struct, it is copied on assignment, so writes made to a copy do not reach the array.
 */
using GTA;
using GTA.Math;
using GTA.Native;

namespace HandCarWash.DataTypes
{
	public struct StationData
	{
		public string Name;

		public Vector3 Position;

		public Vector3 RelativeWorkerSpawnPoint;

		public int Cost;

		public bool EnableBlip;

		public bool EnableCheckpoint;

		public string[] PedWorkerPool;

		public Blip BlipMarker;

		public int CheckpointID;

		public string CWASH_RIDEHLP_FORMATTED;

        /// <summary>
        /// When merge is set, the blip takes the supplied name (the language pack's BLIP_NAME)
        /// instead of the station's own Name.
        /// </summary>
        public void CreateBlip(bool flashing = false, bool merge = false, string vanillaName = "")
        {
            BlipMarker = World.CreateBlip(Position);
            BlipMarker.Scale = 1f;
            BlipMarker.Sprite = BlipSprite.CarWash;
            BlipMarker.IsShortRange = true;
            BlipMarker.Name = (merge ? vanillaName : Name);
            BlipMarker.IsFlashing = flashing;
        }

        public void DeleteBlip()
        {
            if (BlipMarker != null)
            {
                BlipMarker.Delete();
                BlipMarker = null;
            }
        }

        /// <summary>
        /// Alpha 0 hides the blip without deleting it, so ShowBlip can restore it.
        /// </summary>
        public void HideBlip()
        {
            if (BlipMarker != null)
            {
                BlipMarker.Alpha = 0;
            }
        }

        public void ShowBlip()
        {
            if (BlipMarker != null)
            {
                BlipMarker.Alpha = 255;
            }
        }

        public void CreateCheckpoint()
        {
            // The station Position is passed as both the checkpoint position and its target point.
            // The returned handle is kept so the checkpoint can be resized and deleted.
            CheckpointID = Function.Call<int>(Hash.CREATE_CHECKPOINT, 47, Position.X, Position.Y, Position.Z, Position.X, Position.Y, Position.Z, 1.0, 255, 255, 0, 150, 0);
            Function.Call(Hash.SET_CHECKPOINT_CYLINDER_HEIGHT, CheckpointID, 1f, 1f, 1f);
        }

        public void DeleteCheckpoint()
        {
            Function.Call(Hash.DELETE_CHECKPOINT, CheckpointID);
            // -1 marks that no checkpoint is held.
            CheckpointID = -1;
        }
    }
}
