// A stand-in for GTA V with ScriptHookVDotNet (v3 API), not the real game: the world's blips and entities.
using System;
using System.Collections.Generic;
using System.Linq;
using GTA.Math;

namespace GTA
{
    public static class World
    {
        public static readonly List<Entity> Entities = new List<Entity>();

        public static Blip CreateBlip(Vector3 position) => new Blip(position);

        /// <summary>
        /// The heading is ignored here; the game turns the new ped to face it.
        /// </summary>
        public static Ped CreatePed(Model model, Vector3 position, float heading) => new Ped(model, position);

        /// <summary>
        /// Both flags are ignored here; in the game placeOnGround sets the prop on the ground.
        /// </summary>
        public static Prop CreateProp(Model model, Vector3 position, bool dynamic, bool placeOnGround) => new Prop(model, position);

        public static Vehicle GetClosestVehicle(Vector3 position, float radius)
        {
            return Entities.OfType<Vehicle>().Where(v => v.Position.DistanceTo(position) <= radius).OrderBy(v => v.Position.DistanceTo(position)).FirstOrDefault();
        }
    }

    public sealed class Blip : GameObject
    {
        internal Blip(Vector3 position)
        {
            Console.WriteLine($"{this} created at {position}");
        }

        public float Scale { get => Get<float>(); set => Set(value); }

        public BlipSprite Sprite { get => Get<BlipSprite>(); set => Set(value); }

        public bool IsShortRange { get => Get<bool>(); set => Set(value); }

        public string Name { get => Get<string>(); set => Set(value); }

        public bool IsFlashing { get => Get<bool>(); set => Set(value); }

        public int Alpha { get => Get(255); set => Set(value); }

        public void Delete() => Console.WriteLine($"{this} deleted");

        public override string ToString() => $"Blip {Id}";
    }

    public sealed class Model
    {
        private static readonly string[] Cars = { "blista", "asea", "futo" };

        public Model(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// Only these three names count as cars in this stub; the game decides by the model's
        /// class, so its other cars count too.
        /// </summary>
        public bool IsCar => Cars.Contains(Name);

        public static implicit operator Model(string name) => new Model(name);
    }

    public abstract class Entity : GameObject
    {
        protected Entity(Model model, Vector3 position)
        {
            Model = model;
            Position = position;
            World.Entities.Add(this);
            Console.WriteLine($"{this} created at {position}");
        }

        public Model Model { get; }

        public Vector3 Position { get; set; }

        public bool IsAlive { get; set; } = true;

        public bool IsOnFire { get; set; }

        public bool IsVisible { get => Get(true); set => Set(value); }

        public bool Exists() => World.Entities.Contains(this);

        public void Delete()
        {
            World.Entities.Remove(this);
            Console.WriteLine($"{this} deleted");
        }

        public override string ToString() => $"{GetType().Name} {Id} {Model.Name}";
    }

    public sealed class Vehicle : Entity
    {
        public Vehicle(Model model, Vector3 position) : base(model, position)
        {
        }

        public bool IsUpright { get; set; } = true;

        public bool IsUndriveable { get => Get<bool>(); set => Set(value); }

        public float DirtLevel { get => Get<float>(); set => Set(value); }
    }

    public sealed class Prop : Entity
    {
        public Prop(Model model, Vector3 position) : base(model, position)
        {
        }

        /// <summary>
        /// The prop is only moved once, to the entity's position plus the offset, and the rotation
        /// is ignored; in the game it stays attached and moves with the entity.
        /// </summary>
        public void AttachTo(Entity entity, Vector3 position, Vector3 rotation)
        {
            Position = entity.Position + position;
            Console.WriteLine($"{this} attached to {entity}");
        }
    }

    public sealed class Ped : Entity
    {
        public Ped(Model model, Vector3 position) : base(model, position)
        {
            Task = new TaskInvoker(this);
            Weapons = new WeaponCollection(this);
        }

        public Vehicle CurrentVehicle { get; set; }

        public TaskInvoker Task { get; }

        public WeaponCollection Weapons { get; }

        public void PlayAmbientSpeech(string speechName, SpeechModifier modifier) => Console.WriteLine($"{this} says {speechName}");
    }

    public sealed class TaskInvoker
    {
        private readonly Ped _ped;

        internal TaskInvoker(Ped ped)
        {
            _ped = ped;
        }

        public void LeaveVehicle(Vehicle vehicle, LeaveVehicleFlags flags)
        {
            _ped.CurrentVehicle = null;
            Console.WriteLine($"{_ped} leaves {vehicle}");
        }

        public void ClearAllImmediately() => Console.WriteLine($"{_ped} stops its tasks");

        public void UseMobilePhone() => Console.WriteLine($"{_ped} uses a mobile phone");
    }

    public sealed class WeaponCollection
    {
        private readonly Ped _ped;

        internal WeaponCollection(Ped ped)
        {
            _ped = ped;
        }

        public Prop CurrentWeaponObject { get; private set; }

        public void Give(WeaponHash weapon, int ammoCount, bool equipNow, bool isAmmoLoaded) => Console.WriteLine($"{_ped} gets {weapon}");

        public void Select(WeaponHash weapon)
        {
            if (CurrentWeaponObject == null || !CurrentWeaponObject.Exists())
            {
                CurrentWeaponObject = new Prop("w_" + weapon, _ped.Position);
            }
        }
    }
}
