/*
 * Normalizes line, point and region style records in place through raw pointers, driven by a
 * SimplifyOption. Fields the options mark as ignored are zeroed, sizes are snapped to multiples of
 * SizePresion and angles to multiples of AngleAlign, and some bytes are cleared on every call. The
 * three protected Simplify methods share only the option set by a constructor or SetOption, so
 * that option must be in place before any of them runs. Subclasses can report progress through the
 * AppendLogEvent and StepEvent raisers. Dispose releases no native memory in this class.
 */
using System;

namespace City.Data
{
    unsafe public class SimplifyCls : IDisposable
    {
        /// <summary>
        /// Read by every Simplify method on each call. It is set after the default constructor, but
        /// SetOption stores any value it gets, and a null option makes the next Simplify call throw
        /// NullReferenceException.
        /// </summary>
        protected SimplifyOption _option;
        protected int _dotCount;
        protected int _lastDotCount;

        public SimplifyCls(SimplifyOption option)
        {
            SetOption(option);
        }

        /// <summary>
        /// Starts with a default SimplifyOption so the Simplify methods can run before any
        /// SetOption call.
        /// </summary>
        public SimplifyCls()
        {
            _option = new SimplifyOption();
        }

        private void DisposeUserResources()
        {
            DisposeNativeResources();
        }

        private void DisposeNativeResources()
        {
        }

        public double ReduceRate
        {
            get { return (double)_lastDotCount / (double)(_dotCount - _dotCount); }
        }

        public event AppendLogEventHandler AppendLogEvent;

        protected void raise_AppendLogEvent(object sender, AppendLogEventArgs e)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot leave a null to invoke.
            AppendLogEventHandler handler = AppendLogEvent;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public event StepEventHandler StepEvent;

        protected void raise_StepEvent(object sender, StepEventArgs e)
        {
            // Uses the same local copy as raise_AppendLogEvent, for the same reason.
            StepEventHandler handler = StepEvent;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Replaces the option used by all later Simplify calls, with no null check.
        /// </summary>
        public void SetOption(SimplifyOption option)
        {
            _option = option;
        }


        /// <summary>
        /// Edits the line style record in place at fixed byte offsets, so the caller must pass a
        /// valid pointer to a whole record. The steps run in order: ignore flags, then rounding,
        /// then the bytes at 6 and 31 to 34 are cleared on every call. A value set by an ignore
        /// step is therefore rounded too. For example, IgnoreLinStyle sets the floats at 35 and 39
        /// to 1, and with SizePresion 0.3 rounding turns 1 into 0.9: 1 / 0.3 = 3.33, CTRound gives
        /// 3, and 3 * 0.3 = 0.9.
        /// </summary>
        protected void SimplifyLinInfo(LINSTYLE_INFOstruct* linf)
        {
            // Zeroes the short at 0 and the int at 2, and sets the floats at 35 and 39 to 1.
            if (_option.IgnoreLinStyle)
            {
                *(Int16*)linf = 0;
                *(int*)((byte*)linf + 2)= 0;
                *(float*)((byte*)linf + 35)= 1;
                *(float*)((byte*)linf + 39)= 1;            
            }

            if (_option.IgnoreColor1)
            {
                *(int*)((byte*)linf+23)= 0;
            }

            if (_option.IgnoreColor2)
            {
                *(int*)((byte*)linf+27)= 0;
            }

            if (_option.IgnorePenWidth1)
            {
                *(float*)((byte*)linf+11)= 0;
            }

            if (_option.IgnorePenWidth2)
            {
                *(float*)((byte*)linf+15)= 0;
            }

            // A SizePresion of zero or below turns rounding off. Above zero, each size is divided
            // by it, rounded with CTRound and multiplied back, so with 0.5 a value of 1.3 gives
            // 2.6, then 3, then 1.5.
            if (_option.SizePresion > double.Epsilon)
            {
                *(float*)((byte*)linf + 7) = (float)(Module1.CTRound(*(float*)((byte*)linf + 7) / _option.SizePresion) * _option.SizePresion);
                *(float*)(((byte*)linf) + 35) = (float)(Module1.CTRound(*(float*)(((byte*)linf) + 35) / _option.SizePresion) * _option.SizePresion);
                *(float*)(((byte*)linf) + 39) = (float)(Module1.CTRound(*(float*)(((byte*)linf) + 39) / _option.SizePresion) * _option.SizePresion);

                // Widths already zeroed by an ignore flag are left as they are.
                if (!_option.IgnorePenWidth1)
                {
                    *(float*)((byte*)linf + 11) = (float)(Module1.CTRound(*(float*)((byte*)linf + 11) / _option.SizePresion) * _option.SizePresion);
                }

                if (!_option.IgnorePenWidth2)
                {
                    *(float*)((byte*)linf + 15) = (float)(Module1.CTRound(*(float*)((byte*)linf + 15) / _option.SizePresion) * _option.SizePresion);
                }
            }

            *(sbyte*)((byte*)linf + 6) = 0;
            *(sbyte*)((byte*)linf + 31) = 0;
            *(sbyte*)((byte*)linf + 32) = 0;
            *(sbyte*)((byte*)linf + 33) = 0;
            *(sbyte*)((byte*)linf + 34) = 0;
        }

        /// <summary>
        /// Works like SimplifyLinInfo on the point symbol record. Ignore flags zero the colours and
        /// widths, SizePresion rounds the floats at 18, 6 and 10 and any width that is kept, and
        /// AngleAlign rounds the float at 14. The bytes at 42 and 43, the float at 44 and the int
        /// at 48 are cleared on every call, whatever the options.
        /// </summary>
        protected void SimplifyPntInfo(PNTSYMBOL_INFOstruct* pinf)
        {
            if (_option.IgnoreColor1)
            {
                *(int*)((byte*)pinf + 34) = 0;
            }

            if (_option.IgnoreColor2)
            {
                *(int*)((byte*)pinf + 38) = 0;
            }

            if (_option.IgnorePenWidth1)
            {
                *(float*)((byte*)pinf + 22) = 0;
            }

            if (_option.IgnorePenWidth2)
            {
                *(float*)((byte*)pinf + 26) = 0;
            }


            if (_option.SizePresion > double.Epsilon)
            {
                *(float*)(((byte*)pinf) + 18) = (float)(Module1.CTRound(*(float*)(((byte*)pinf) + 18) / _option.SizePresion) * _option.SizePresion);
                *(float*)(((byte*)pinf) + 6) = (float)(Module1.CTRound(*(float*)(((byte*)pinf) + 6) / _option.SizePresion) * _option.SizePresion);
                *(float*)(((byte*)pinf) + 10) = (float)(Module1.CTRound(*(float*)(((byte*)pinf) + 10) / _option.SizePresion) * _option.SizePresion);

                if (!_option.IgnorePenWidth1)
                {
                    *(float*)((byte*)pinf + 22) = (float)(Module1.CTRound(*(float*)((byte*)pinf + 22) / _option.SizePresion) * _option.SizePresion);
                }

                if (!_option.IgnorePenWidth2)
                {
                    *(float*)((byte*)pinf + 26) = (float)(Module1.CTRound(*(float*)((byte*)pinf + 26) / _option.SizePresion) * _option.SizePresion);
                }

            }

            // An AngleAlign of 0 turns angle snapping off. Otherwise the angle goes to a multiple
            // of it, so with 15 an angle of 37 gives 37 / 15 = 2.47, which rounds to 2, giving 30.
            // The divisor is cast to float first; the multiplier is not.
            if (_option.AngleAlign != 0)
            {
                *(float*)((byte*)pinf + 14) = (float)(Module1.CTRound(*(float*)((byte*)pinf + 14) / (double)(float)_option.AngleAlign) * (double)_option.AngleAlign);
            }

            *(sbyte*)((byte*)pinf + 42) = 0;
            *(sbyte*)((byte*)pinf + 43) = 0;
            *(float*)((byte*)pinf + 44) = 0;
            *(int*)((byte*)pinf + 48) = 0;
        }



        /// <summary>
        /// Edits the region pattern record in place. The short at 7 picks a mode in the switch, and
        /// values other than 0 to 3 pass through the switch with no change. After the switch,
        /// whatever the mode, the sbyte at 6 is snapped to a multiple of 5 and the byte at 37 is
        /// cleared.
        /// </summary>
        protected void SimplifyRegInfo(PATTERN_INFOstruct* rinf)
        {
            // Zeroing the mode short at 7 and the int at 2 forces the switch into case 0 with a
            // zero int. That case clears the remaining pattern fields, so this flag wipes the
            // whole pattern.
            if (_option.IgnoreRegPat)
            {
                *(short*)((byte*)rinf + 7) = 0;
                *(short*)((byte*)rinf) = 0;
                *(int*)((byte*)rinf + 2) = 0;
            }


            switch (*(short*)((byte*)rinf + 7))
            {

                case 0:					//	普通模式
                    // When the int at 2 is zero, the other pattern fields are cleared; otherwise
                    // they are kept and only rounded.
                    if (*(int*)((byte*)rinf + 2) == 0)
                    {
                        *(short*)((byte*)rinf) = 0;
                        *(int*)((byte*)rinf + 13) = 0;
                        *(float*)(((byte*)rinf) + 17) = 0;
                        *(float*)(((byte*)rinf) + 21) = 0;
                        *(float*)(((byte*)rinf) + 25) = 0;
                        *(int*)((byte*)rinf + 29) = 0;
                        *(float*)(((byte*)rinf) + 33) = 0;
                    }
                    else
                    {
                        if (_option.SizePresion > double.Epsilon)
                        {
                            *(float*)(((byte*)rinf) + 17) = (float)(Module1.CTRound(*(float*)(((byte*)rinf) + 17) / _option.SizePresion) * _option.SizePresion);
                            *(float*)(((byte*)rinf) + 21) = (float)(Module1.CTRound(*(float*)(((byte*)rinf) + 21) / _option.SizePresion) * _option.SizePresion);
                            *(float*)(((byte*)rinf) + 33) = (float)(Module1.CTRound(*(float*)(((byte*)rinf) + 33) / _option.SizePresion) * _option.SizePresion);
                        }

                        // Snaps the float at 25 the same way SimplifyPntInfo snaps its angle.
                        if (_option.AngleAlign != 0)
                        {
                            *(float*)(((byte*)rinf) + 25) = (float)(Module1.CTRound(*(float*)(((byte*)rinf) + 25) / (double)(float)_option.AngleAlign) * (double)_option.AngleAlign);
                        }

                    }

                    break;

                // Modes 1 and 2 share this branch. Most fields are cleared, but the int at 13 and
                // the float at 25 are kept, and the float is snapped when AngleAlign is nonzero.
                case 1:					//	随机模式
                case 2:
                    *(short*)((byte*)rinf) = 0;
                    *(int*)((byte*)rinf + 2) = 0;
                    *(float*)(((byte*)rinf) + 17) = 0;
                    *(float*)(((byte*)rinf) + 21) = 0;
                    *(int*)((byte*)rinf + 29) = 0;
                    *(float*)(((byte*)rinf) + 33) = 0;

                    if (_option.AngleAlign != 0)
                    {
                        *(float*)(((byte*)rinf) + 25) = (float)(Module1.CTRound(*(float*)(((byte*)rinf) + 25) / (double)(float)_option.AngleAlign) * (double)_option.AngleAlign);
                    }

                    break;

                // Mode 3 clears every field it touches, including the float at 25, but keeps the
                // int at 13, which the empty case of mode 0 clears.
                case 3:					//	渐变模式
                    *(short*)((byte*)rinf) = 0;
                    *(int*)((byte*)rinf + 2) = 0;
                    *(float*)(((byte*)rinf) + 17) = 0;
                    *(float*)(((byte*)rinf) + 21) = 0;
                    *(float*)(((byte*)rinf) + 25) = 0;
                    *(int*)((byte*)rinf + 29) = 0;
                    *(float*)(((byte*)rinf) + 33) = 0;
                    break;
            }

            // Rounds the signed byte to the nearest multiple of 5, so 12 becomes 10 and 14 becomes
            // 15.
            if (*(sbyte*)((byte*)rinf + 6) != 0)
            {
                *(sbyte*)((byte*)rinf + 6) = (sbyte)(Module1.CTRound(*(sbyte*)((byte*)rinf + 6) / 5.0) * 5);
            }
            *(sbyte*)((byte*)rinf+37)= 0;
        }

        #region IDisposable Members

        
        /// <summary>
        /// Both branches end in the same native cleanup, which releases nothing in this class.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeUserResources();
            }
            else
            {
                DisposeNativeResources();
            }
        }

        /// <summary>
        /// SuppressFinalize tells the runtime to skip finalization once Dispose has run.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
