// Stand-in for the game's script API (namespace GTA): scripts, a plain world of entities and the
// player, with only the members the mod calls and the few the host needs to drive them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GTA.Math;

namespace GTA
{
    public enum Weather { Clear, ThunderStorm }
    public enum ForceType { MaxForceRot2 }
    public enum RagdollType { Normal }
    public enum VehicleColor { }

    public abstract class Script
    {
        public event EventHandler Tick;
        public event KeyEventHandler KeyDown;
        public event EventHandler Aborted;

        /// <summary>
        /// This stub blocks the calling thread for ms milliseconds, whereas ScriptHookVDotNet's
        /// Wait yields to the game, which keeps running frames.
        /// </summary>
        public static void Wait(int ms) => Thread.Sleep(ms);

        // The host's part: the game raises these.
        public void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);
        public void RaiseKeyDown(Keys key) => KeyDown?.Invoke(this, new KeyEventArgs(key));
        public void Abort() => Aborted?.Invoke(this, EventArgs.Empty);
    }

    public struct Model
    {
        public string Name;
        public bool IsTrain;
        public Model(string name, bool isTrain = false) { Name = name; IsTrain = isTrain; }
    }

    public class Entity
    {
        public Model Model;
        public Vector3 Position, Rotation, Velocity;
        public float Heading;
        public bool IsPositionFrozen, IsVisible = true, IsCollisionEnabled = true;

        /// <summary>
        /// Instead of the game's physics force, this stub adds direction straight to Velocity,
        /// ignores rotation and forceType, and leaves frozen entities unmoved.
        /// </summary>
        public void ApplyForce(Vector3 direction, Vector3 rotation, ForceType forceType)
        {
            if (!IsPositionFrozen) Velocity += direction;
        }
    }

    public class Ped : Entity
    {
        public Vehicle CurrentVehicle { get; set; }
        public int RagdollDuration;
        public RagdollType? RagdollType;

        /// <summary>
        /// The stub only records the duration and type; the game ragdolls the ped.
        /// </summary>
        public void Ragdoll(int duration, RagdollType type)
        {
            RagdollDuration = duration;
            RagdollType = type;
        }
    }

    public class Vehicle : Entity
    {
        public VehicleModCollection Mods = new VehicleModCollection();
        public bool IsTrain => Model.IsTrain;
    }

    public class VehicleModCollection
    {
        Color customPrimaryColor, customSecondaryColor;
        public bool IsPrimaryColorCustom { get; private set; }
        public bool IsSecondaryColorCustom { get; private set; }
        public VehicleColor PrimaryColor { get; set; }
        public VehicleColor SecondaryColor { get; set; }
        public Color CustomPrimaryColor
        {
            get => customPrimaryColor;
            set { customPrimaryColor = value; IsPrimaryColorCustom = true; }
        }
        public Color CustomSecondaryColor
        {
            get => customSecondaryColor;
            set { customSecondaryColor = value; IsSecondaryColorCustom = true; }
        }
    }

    public class Player
    {
        public Ped Character { get; set; }
    }

    public static class Game
    {
        public static Player Player { get; } = new Player();
    }

    public static class World
    {
        /// <summary>Every ped and vehicle in the world, the player's included; the host fills it.</summary>
        public static readonly List<Entity> Entities = new List<Entity>();

        public static Weather Weather { get; set; }

        public static Entity[] GetAllEntities() => Entities.ToArray();
        public static Ped[] GetAllPeds() => Entities.OfType<Ped>().ToArray();
        public static Vehicle[] GetAllVehicles() => Entities.OfType<Vehicle>().ToArray();

        public static Vehicle CreateVehicle(Model model, Vector3 position, float heading)
        {
            var vehicle = new Vehicle { Model = model, Position = position, Heading = heading };
            Entities.Add(vehicle);
            return vehicle;
        }
    }
}
