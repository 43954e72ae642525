/*
 * Runs the car wash on every tick. It checks whether the player's vehicle is at a station, shows
 * the matching help text, and on the wash input charges the player, fades the screen, can spawn a
 * worker, advances the clock and cleans the car. A wanted-state flag drives blip visibility and
 * also feeds the checks. The worker and its sponge persist in fields between washes, so
 * ScenarioManager can end the worker's scene and a later wash can reuse it.
 */
using System;
using GTA;
using GTA.Math;
using GTA.Native;
using HandCarWash.DataTypes;

namespace HandCarWash
{
    public class HandCarWash : Script
    {
		private StationData[] _stations;

        private LanguageContainer lang;

		private Vehicle _vehicle;

		private Player _player;

		private Prop _lastAttachedProp;

		private Ped _character;

		private Ped _lastWorker;

		private ConfigBundle _config;

		private bool _wasWantedLastFrame;

		private ScenarioManager _scenarioManager = new ScenarioManager();

		private System.Random _random = new System.Random(DateTime.Now.Millisecond);

		private bool _useModifierKey = true;

		/// <summary>
		/// lang and _config must exist before CreateStations, because it formats the ride prompt
		/// from both. On a null pack the constructor returns before Tick and Aborted are
		/// subscribed, so OnAbort never runs against a null _stations.
		/// </summary>
		public HandCarWash()
        {
            lang = ConfigManager.GetLanguagePack();

            if(lang == null)
            {
                Abort();
                return;
            }

			_config = ConfigManager.GetConfig(Settings);
            _stations = ConfigManager.GetStationsFromFile();
			// Keys.None is zero, so this is false when no modifier is set and whenever the context
			// key is used.
			_useModifierKey = _config.ModifierKey != 0;
			CreateStations();
			base.Tick += OnTick;
			base.Aborted += OnAbort;
			base.Interval = 1;
		}

		private void OnTick(object sender, EventArgs e)
		{
			_player = Game.Player;
			_character = _player.Character;
			_vehicle = _character.CurrentVehicle;
			// Blips change only when the wanted state flips, not on every tick. If this check is
			// skipped the flag stays false, so the wanted message never appears.
			if (!_config.SkipWantedCheck)
			{
				if (_wasWantedLastFrame)
				{
					if (_player.WantedLevel == 0)
					{
						foreach (StationData station in _stations)
						{
							station.ShowBlip();
						}
						_wasWantedLastFrame = false;
					}
				}
				else if (_player.WantedLevel != 0)
				{
					foreach (StationData station in _stations)
					{
						station.HideBlip();
					}
					_wasWantedLastFrame = true;
				}
			}
			if (_vehicle == null || !_vehicle.Exists())
			{
				return;
			}
			// Only the first station within 3 units of the vehicle counts.
			int stationIndex = WhichStationIsNearby(_vehicle.Position);
			if (stationIndex == -1)
			{
				return;
			}
			// The checks run in a fixed priority, and only the first one that fails shows its
			// message.
			if (_wasWantedLastFrame)
			{
				GTA.UI.Screen.ShowHelpText(lang.CWASH_WANTED);
			}
			else if (!_config.SkipIsCarCheck && !_vehicle.Model.IsCar)
			{
				GTA.UI.Screen.ShowHelpText(lang.CWASH_NOWAY);
			}
			else if (!_config.SkipIsVehicleBrokenCheck && (!_vehicle.IsAlive || _vehicle.IsOnFire))
			{
				GTA.UI.Screen.ShowHelpText(lang.CWASH_CARBROKE);
			}
			else if (!_config.SkipIsVehicleUprightCheck && !_vehicle.IsUpright)
			{
				GTA.UI.Screen.ShowHelpText(lang.CWASH_UPSIDEDO);
			}
			else if (!_config.SkipIsWashBlockedCheck && World.GetClosestVehicle(_stations[stationIndex].Position, 5f) != _vehicle)
			{
				// Reached when the player's vehicle is not the nearest vehicle within 5 units of
				// the station point, so either a nearer vehicle or no vehicle in that range blocks
				// the wash.
				GTA.UI.Screen.ShowHelpText(lang.CWASH_BLOCKED);
			}
			else
			{
				int cost = _stations[stationIndex].Cost;
				if (_player.Money < cost)
				{
					GTA.UI.Screen.ShowHelpText(string.Format(lang.CWASH_NOMONEY, cost));
				}
				else
				{
					GTA.UI.Screen.ShowHelpText(_stations[stationIndex].CWASH_RIDEHLP_FORMATTED);
					if (_config.UseContextKey)
					{
						if (!Game.IsControlPressed(GTA.Control.Context))
						{
							return;
						}
					}
					else
					{
						if (_useModifierKey && !Game.IsKeyPressed(_config.ModifierKey))
						{
							return;
						}
						// Either the configured key or the headlight control starts the wash, once
						// any required modifier is held.
						if (!Game.IsKeyPressed(_config.TriggerKey) && !Game.IsControlPressed(GTA.Control.VehicleHeadlight))
						{
							return;
						}
					}
					_player.Money -= cost;
					// The vehicle stays undriveable while the player exits and the screen is dark,
					// and it is made driveable again after the fade-in.
					_vehicle.IsUndriveable = true;
					_character.Task.LeaveVehicle(_vehicle, LeaveVehicleFlags.None);
					GTA.UI.Screen.FadeOut(2500);
					// Script.Wait suspends this script, so the handler resumes here once the
					// fade-out has run, and the worker spawns unseen.
					Script.Wait(2500);
					if (_config.SpawnWorker)
					{
						CreateWorker(_stations[stationIndex]);
					}
					// Advances the in-game clock by 0 hours, 20 minutes and 0 seconds.
					Function.Call(Hash.ADD_TO_CLOCK_TIME, 0, 20, 0);
					_vehicle.DirtLevel = 0f;
					GTA.UI.Screen.FadeIn(2500);
					Function.Call(Hash.PLAY_MISSION_COMPLETE_AUDIO, "FRANKLIN_BIG_01");
					_vehicle.IsUndriveable = false;
					Script.Wait(2100);
					// If no worker was ever spawned, _lastWorker is null and UseMobile returns
					// without acting.
					_scenarioManager.UseMobile(_lastWorker, true, _lastAttachedProp);
				}
			}
		}

		private void OnAbort(object sender, EventArgs e)
		{
			foreach (StationData station in _stations)
			{
				station.DeleteBlip();
				station.DeleteCheckpoint();
			}
		}

		private void CreateStations()
		{
			for (int i = 0; i < _stations.Length; i++)
			{
				// StationData is a struct, so the ref makes these writes land in the array element
				// rather than in a copy.
				ref StationData station = ref _stations[i];
				station.CWASH_RIDEHLP_FORMATTED = string.Format(lang.CWASH_RIDEHLP, _config.WashText, station.Cost);
				if (station.EnableBlip)
				{
					station.CreateBlip(_config.EnableFlashingBlips, _config.MergeBlipsWithVanilla, lang.BLIP_NAME);
				}
				else
				{
					station.BlipMarker = null;
				}
				if (station.EnableCheckpoint)
				{
					station.CreateCheckpoint();
				}
				else
				{
					station.CheckpointID = -1;
				}
			}
		}

		/// <summary>
		/// Reuses the previous worker if it still exists, is alive and stands within 10 units of
		/// the spawn point. Otherwise it deletes that worker and creates a ped from a random pool
		/// model. Either way the worker gets a hidden snowball weapon carrying a sponge.
		/// </summary>
		private void CreateWorker(StationData station)
		{
			Vector3 spawnPoint = station.Position + station.RelativeWorkerSpawnPoint;
			bool canReuseWorker = IsPedEligible(_lastWorker, spawnPoint);
			// An empty pool returns early and leaves the previous wash's worker and sponge fields
			// unchanged.
			if (station.PedWorkerPool.Length == 0)
			{
				return;
			}
			int randomIndex = _random.Next(station.PedWorkerPool.Length);
			Ped newWorker;
			if (canReuseWorker)
			{
				_lastWorker.Task.ClearAllImmediately();
				newWorker = _lastWorker;
			}
			else
			{
				if (_lastWorker != null)
				{
					_lastWorker.Delete();
				}
				Vector3 toPlayer = _character.Position - spawnPoint;
				// Turns the new ped toward the player by subtracting 90 from the Atan2 angle in
				// degrees. For example, a player straight along +Y gives Atan2(1,0) = 90, so the
				// heading is 0. A player along +X gives -90.
				float heading = (float)(Math.Atan2(toPlayer.Y, toPlayer.X) * (180.0 / Math.PI)) - 90;
				newWorker = World.CreatePed(station.PedWorkerPool[randomIndex], spawnPoint, heading);
			}
            // The snowball serves only as a carrier: its object is made invisible and the sponge
            // is attached to it, so the sponge follows the held weapon.
            newWorker.Weapons.Give(WeaponHash.Snowball, 1, true, false);
            newWorker.Weapons.Select(WeaponHash.Snowball);
            newWorker.Weapons.CurrentWeaponObject.IsVisible = false;

            Prop newSponge = World.CreateProp("prop_sponge_01", newWorker.Position, false, false);
            _lastAttachedProp = newSponge;
			_lastWorker = newWorker;

            newSponge.AttachTo(newWorker.Weapons.CurrentWeaponObject, new Vector3(0f, -0.017f, 0f), new Vector3(0f, 0f, 0f));
		}

		private bool IsPedEligible(Ped ped, Vector3 position)
		{
			if (ped == null || !ped.Exists() || !ped.IsAlive)
			{
				return false;
			}
			if (!(ped.Position.DistanceTo(position) <= 10f))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Scans in array order and returns the index of the first station closer than 3 units, or
		/// -1 if there is none.
		/// </summary>
		private int WhichStationIsNearby(Vector3 position)
		{
			for (int i = 0; i < _stations.Length; i++)
			{
				if (position.DistanceTo(_stations[i].Position) < 3f)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
