/*
 * Wraps one remote's reading, held in remoteData, as read-only queries, and adds static speaker
 * and volume calls that go to the runtime. The button methods test a bit mask against the pressed,
 * released and held fields, in the same way as the gamepad wrapper. The properties return fields
 * directly under different names, and three of them cast raw values to enums.
 */
using System.Runtime.CompilerServices;


namespace UnityEngine
{
    public sealed class WiiURemote
    {
        private WiiURemoteData remoteData;

        /// <summary>
        /// These calls are static and take a channel number rather than working on this instance,
        /// so they can be made without a remote object. The volume pair takes chan as a uint, while
        /// the speaker pair takes an int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]public static extern void ActivateSpeaker(int chan);
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]public static extern void DeactivateSpeaker(int chan);
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]public static extern void SetAudioVolume(uint chan, float volume);
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]public static extern float GetAudioVolume(uint chan);

        internal WiiURemote(WiiURemoteData data)
        {
            this.remoteData = data;
        }

        /// <summary>
        /// The result is true when any bit of the mask is also set in trig. A combined mask
        /// therefore reports true if any one of its buttons was pressed.
        /// </summary>
        public bool GetButtonDown(WiiUButton buttonId)
        {
            return (remoteData.trig & (int)buttonId) != 0;
        }

        public bool GetButtonUp(WiiUButton buttonId)
        {
            return (remoteData.release & (int)buttonId) != 0;
        }

        public bool GetButton(WiiUButton buttonId)
        {
            return (remoteData.hold & (int)buttonId) != 0;
        }

        public Vector3 acceleration
        {
            get { return remoteData.acc; }
        }

        public float accelerationMagnitude
        {
            get { return remoteData.accValue; }
        }

        public float accelerationSpeed
        {
            get { return remoteData.accSpeed; }
        }

        public Vector2 position
        {
            get { return remoteData.pos; }
        }

        public Vector2 positionDiff
        {
            get { return remoteData.vec; }
        }

        public float positionSpeed
        {
            get { return remoteData.speed; }
        }

        public Vector2 horizon
        {
            get { return remoteData.horizon; }
        }

        public Vector2 horizonDiff
        {
            get { return remoteData.horiVec; }
        }

        public float horizonSpeed
        {
            get { return remoteData.horiSpeed; }
        }

        public float distance
        {
            get { return remoteData.dist; }
        }

        public float distanceDiff
        {
            get { return remoteData.distVec; }
        }

        public float distanceSpeed
        {
            get { return remoteData.distSpeed; }
        }

        public Vector2 verticalOrientation
        {
	        get { return remoteData.accVertical; }
        }

        /// <summary>
        /// These casts do not validate. A raw value with no matching enum member still comes back
        /// as that number in the enum type.
        /// </summary>
        public WiiUDevType deviceType
        {
	        get { return (WiiUDevType)remoteData.devType; }
        }

        public WiiUErrorStatus error
        {
	        get { return (WiiUErrorStatus)remoteData.err; }
        }

        /// <summary>
        /// This is returned as the raw signed byte, not converted to a bool the way the gamepad's
        /// headphoneStatus is.
        /// </summary>
        public sbyte validPointer
        {
	        get { return remoteData.dpdValidFG; }
        }

        public WiiUDataFormat dataFormat
        {
	        get { return (WiiUDataFormat)remoteData.dataFormat; }
        }

    }
}
