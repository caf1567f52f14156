/*
 * Declares the settings and commands for one gamepad's motion, stick and vibration processing, all
 * implemented by the runtime rather than in C#. Every property and method is an extern internal
 * call, so their bodies run in native code and the class itself holds only the index it was built
 * with. Most settings come in pairs: either a Get method with out parameters and a matching Set
 * method, or a property with both accessors. Several groups of gyro settings also have an Init
 * method.
 */
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public sealed class WiiUGamePadState
    {
        /// <summary>
        /// This index is stored by the constructor and is not changed by any managed code in this
        /// class.
        /// </summary>
        private int m_Index;

        /// <summary>
        /// gyroAccRevise, gyroDirRevise, gyroZeroDrift and gyroZeroPlay have only getters. The
        /// Enabled flags beside them can be both read and written.
        /// </summary>
        extern unsafe public float gyroAccRevise {[MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]get; }
        extern unsafe public bool gyroAccReviseEnabled {[MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]get;[MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]set;}
        extern unsafe public float gyroDirRevise {[MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]get; }
        extern unsafe public bool gyroDirReviseEnabled {[MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]get;[MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]set;}
        extern unsafe public float gyroZeroDrift {[MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]get; }
        extern unsafe public float gyroZeroPlay {[MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]get; }
        extern unsafe public bool gyroZeroPlayEnabled {[MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]get;[MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]set;}
        extern unsafe public bool stickCrossClamp {[MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]get;[MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]set;}

        /// <summary>
        /// Both values come back through out parameters in the same order that SetAccParam takes
        /// them, playRadius then sensitivity, so a read-modify-write must keep that order.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void GetAccParam(out float playRadius,out float sensitivity);
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void SetAccParam(float playRadius,float sensitivity);
        extern unsafe public WiiUGamePadButtonProcMode buttonProcMode {[MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]get;[MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]set;}
        /// <summary>
        /// Unlike gyroDirReviseParam and gyroZeroPlayParam, which are single-value properties, this
        /// revise setting is a pair of values read and written through two methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void InitGyroAccReviseParam();
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void GetGyroAccReviseParam(out float revisePw,out float reviseRange);
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void SetGyroAccReviseParam(float revisePw,float reviseRange);
        extern unsafe public float gyroDirReviseParam {[MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]get;[MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]set;}
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void InitGyroDirReviseParam();
        extern unsafe public WiiUGyroZeroDriftMode gyroZeroDriftMode {[MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]get;[MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]set;}
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void InitGyroZeroDriftMode();
        extern unsafe public float gyroZeroPlayParam {[MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]get;[MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]set;}
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void InitGyroZeroPlayParam();
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void SetStickOrigin();
        /// <summary>
        /// For both sticks, thresholds are passed max first, then min. Both are plain ints, so the
        /// compiler will not catch a swapped pair.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void GetLeftStickClampThreshold(out int max,out int min);
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void SetLeftStickClampThreshold(int max,int min);
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void GetRightStickClampThreshold(out int max,out int min);
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void SetRightStickClampThreshold(int max,int min);
        extern unsafe public WiiUGamePadPlayMode accPlayMode {[MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]get;[MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]set;}
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void SetGyroAngle(float ax, float ay, float az);
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void SetGyroDirReviseBase(WiiUGamePadDir dir);
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void SetGyroDirection(WiiUGamePadDir dir);
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void SetGyroDirectionMag(float mag);
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void SetGyroMagnification(float pitch,float yaw,float roll);
        /// <summary>
        /// Start and Stop are separate calls, and this class keeps no flag of its own. The current
        /// state is read back from the runtime through IsStartedGyroMagRevise.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void StartGyroMagRevise();
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void StopGyroMagRevise();
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public float IsStartedGyroMagRevise();
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void SetGyroMagReviseParam(float revisePw,float playAngle);
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void GetGyroMagReviseParam(out float revisePw,out float playAngle);

        /// <summary>
        /// The pattern array and the bits value are handed to the runtime as given, with no checks
        /// made in managed code.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void ControlMotor(byte[] pattern,int bits);
        [MethodImpl(MethodImplOptions.InternalCall)][WrapperlessIcall]extern unsafe public void StopMotor();

        /// <summary>
        /// The constructor is internal, so code outside this assembly obtains instances rather than
        /// creating them.
        /// </summary>
        internal WiiUGamePadState(int index)
        {
            m_Index = index;
        }
    }
}
