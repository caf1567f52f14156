/*
 * Exposes one gamepad reading, held in the gamePadData object passed to the internal constructor,
 * as read-only queries. The three button methods test a button bit mask against the pressed,
 * released and held fields. Every property returns the matching field unchanged, except
 * headphoneStatus, which is turned into a bool. Nothing here refreshes the data, so a wrapper
 * reports only what the object it was built with holds.
 */
namespace UnityEngine
{
    public sealed class WiiUGamePad
    {
        /// <summary>
        /// Only the constructor assigns this field, and every member below reads from it.
        /// </summary>
        private WiiUGamePadData gamePadData;

        internal WiiUGamePad(WiiUGamePadData data)
        {
            this.gamePadData = data;
        }

        /// <summary>
        /// The result is true when the mask and trig share any set bit. A mask that combines
        /// several buttons is therefore true when any one of them is in trig: for example, mask
        /// 0x0C with trig 0x04 gives true. GetButtonUp and GetButton apply the same test to release
        /// and hold.
        /// </summary>
        public bool GetButtonDown(WiiUGamePadButton buttonId)
        {
            return (gamePadData.trig & (int)buttonId) != 0;
        }

        public bool GetButtonUp(WiiUGamePadButton buttonId)
        {
            return (gamePadData.release & (int)buttonId) != 0;
        }

        public bool GetButton(WiiUGamePadButton buttonId)
        {
            return (gamePadData.hold & (int)buttonId) != 0;
        }

        public Vector2 leftStick
        {
            get { return gamePadData.lStick; }
        }

        public Vector2 rightStick
        {
            get { return gamePadData.rStick; }
        }

        public Vector3 acc
        {
            get { return gamePadData.acc; }
        }

        public float accValue
        {
            get { return gamePadData.accValue;}
        }

        public float accSpeed
        {
            get { return gamePadData.accSpeed; }
        }

        public Vector2 accVertical
        {
            get { return gamePadData.accVertical; }
        }

        public Vector3 gyro
        {
            get { return gamePadData.gyro; }
        }

        public Vector3 angle
        {
            get { return gamePadData.angle; }
        }

        public WiiUGamePadTouch touch
        {
            get { return gamePadData.tpData; }
        }

        public WiiUGamePadTouch touchFiltered1
        {
            get { return gamePadData.tpFilteredData1; }
        }

        public WiiUGamePadTouch touchFiltered2
        {
            get { return gamePadData.tpFilteredData2; }
        }

        public WiiUGamePadDir dir
        {
            get { return gamePadData.dir; }
        }

        /// <summary>
        /// Any nonzero raw value counts as true.
        /// </summary>
        public bool headphoneStatus
        {
            get { return gamePadData.headphoneStatus != 0; }
        }

        public Vector3 magnetometer
        {
            get { return gamePadData.magnetometer; }
        }

        public byte slideVolume
        {
            get { return gamePadData.slideVolume; }
        }

        public byte batteryLevel
        {
            get { return gamePadData.batteryLevel; }
        }

        public byte micStatus
        {
            get { return gamePadData.micStatus; }
        }
    }
}
