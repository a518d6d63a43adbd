using System;

namespace RalleLin.TraceMath
{
    /// <summary>
    /// Represents an argument that is actual trace data / a trace or a literal, something read just once from the trace data.
    /// cachedValue is a real-time math option, that is, an object encapsulating both a type, a name and a value. 
    /// Real-time means that this argument allows late-binding - when a real-time setting is specified by a name, the
    /// setting is looked up in a collection of values, which will subscribe to spectrum updates and perform this
    /// particular operation.
    /// However, for the time being we can simply query the value of it, assuming the application is not using real-time
    /// features in this way.
    /// </summary>
    sealed class OperationArgument : InputArgument, IEquatable<OperationArgument>
    {
        private IOperation mathOperation;
        private ITrace cachedTrace;
        private PhysicalValue? cachedValue;

        /// <summary>
        /// Constructs a new OperationArgument given a wrapper around the operation it represents - the interface encapsulates one single mathematical operation.
        /// </summary>
        /// <param name="math"></param>
        public OperationArgument(IOperation math)
        {
            if (math == null)
            {
                // Refuses a null operation at once, because every member below delegates to it
                // without a check.
                throw new ArgumentNullException("math", "An error has happened in the code, attempted to create a math argument from a null operation.");
            }

            this.mathOperation = math;
            this.cachedTrace = null;
            this.cachedValue = null;
        }

        /// <summary>
        /// Tells the operation what precendence this maths' operation takes.
        /// </summary>
        /// <returns></returns>
        public override int Precedence()
        {
            return mathOperation.Precedence();
        }

        /// <summary>
        /// String for a parsable version of this operation.
        /// </summary>
        /// <returns></returns>
        public override string ParsableString()
        {
            return mathOperation.ParsableString();
        }
        
        /// <summary>
        /// More verbose string for a version of this operation.
        /// </summary>
        /// <returns></returns>
        public override string FullDescription()
        {
            return mathOperation.FullDescription();
        }

        /// <summary>
        /// Returns true if the operation depends on the given trace of the raw trace collection.
        /// </summary>
        /// <param name="traceIndex"></param>
        /// <returns></returns>
        public override bool DependsOn(uint traceIndex)
        {
            return this.mathOperation.DependsOn(traceIndex);
        }

        /// <summary>
        /// Returns true if the operation is directly updated (true real-time), false otherwise.
        /// </summary>
        /// <returns></returns>
        public override bool IsDirectlyUpdated()
        {
            return mathOperation.IsDirectlyUpdated();
        }

        /// <summary>
        /// Returns true if the operation is directly updated (true real-time), false otherwise.
        /// </summary>
        /// <returns></returns>
        public override bool IsDirectlyUpdated(String serial, ushort channelIndex)
        {
            return mathOperation.IsDirectlyUpdated(serial, channelIndex);
        }

        /// <summary>
        /// Notified when a trace in the trace collection is deleted.
        /// </summary>
        /// <param name="indexToRemove"></param>
        public override void OnRemovedTraceIndex(uint indexToRemove)
        {
            this.mathOperation.OnRemovedTraceIndex(indexToRemove);
        }

        /// <summary>
        /// Rearranges trace indices of an operation, so that it makes sense in light of a new order of traces.
        /// </summary>
        /// <param name="lookUpTableOfIndexes">The new list of what old traces we are looking for.</param>
        public override void RearrangeTraceIndices(uint[] lookUpTableOfIndexes)
        {
            mathOperation.RearrangeTraceIndices(lookUpTableOfIndexes);
        }

        /// <summary>
        /// Clears any cached values.
        /// </summary>
        public override void ClearTemporaries()
        {
            this.cachedTrace = null;
            this.cachedValue = null;

            this.mathOperation.ClearTemporaries();
        }
        
        public override string CompactDescription()
        {
            return mathOperation.CompactDescription();
        }

        public override ITraceData GetData()
        {
            // Reading CachedResult may run the whole operation, since the cache fills on demand.
            if(this.CachedResult != null)
            {
                return this.CachedResult.data;
            }
            
            return null;
        }
        
        public override ITrace GetTrace()
        {
            return this.CachedResult;
        }
        
        public override object GetValue()
        {
            // A scalar result leaves cachedTrace null, so a scalar is returned as a nullable
            // PhysicalValue wrapped in an object.
            if (cachedValue == null && cachedTrace == null)
            {
                UpdateCache();
            }

            if (cachedTrace != null)
            {
                return cachedTrace;
            }
            return cachedValue;
        }

        public override int GetHashCode()
        {
            // Equality is always false, but the hash is kept consistent with that by using the
            // reference hash.
            return base.GetHashCode();
        }

        public override bool Equals(object other)
        {
            // Two operation arguments never compare equal, even to themselves through this method,
            // so duplicate operations are never merged.
            return false;
        }

        public bool Equals(OperationArgument other)
        {
            return false;
        }

        /// <summary>
        /// Have to cache the values, can't hand them out until the operation is done - so might could over-write and overflow between operations.
        /// </summary>
        private ITrace CachedResult
        {
            get
            {
                // A result is computed at most once between calls to ClearTemporaries; a run that
                // returned neither a trace nor a value is repeated on every access.
                if (cachedTrace == null && cachedValue == null)
                {
                    UpdateCache();
                }
                return cachedTrace;
            }
        }

        /// <summary>
        /// Runs the operation if nothing is cached yet, and caches the trace or the scalar value it returns.
        /// </summary>
        private void UpdateCache()
        {
            if (cachedTrace == null && cachedValue == null)
            {
                // The settings come from the InputArgument base class and are passed on to the
                // operation.
                object result = mathOperation.DoOperation(this.Settings);
                if (result is ITrace)
                {
                    cachedTrace = result as ITrace;
                    return;
                }
                if (result is PhysicalValue)
                {
                    cachedValue = (PhysicalValue)result;
                    return;
                }
                // Any other result, including null, leaves both caches empty.
                cachedTrace = null;
                cachedValue = null;
            }
        }
                
        #region ITraceMathInputArgument Members
        
        public override bool IsScalar
        {
            get
            {
                // Asking about the type may run the operation; if that run produced no trace, the
                // type getters below report false.
                UpdateCache();
                return cachedValue != null;
            }
        }

        public override bool IsFunction
        {
            get
            {
                if (IsScalar)
                {
                    return false;
                }
                return cachedTrace != null && cachedTrace.TypeOfTrace == TraceType.Function;
            }
        }

        public override bool IsSpectrum
        {
            get
            {
                if (IsScalar)
                {
                    return false;
                }
                return cachedTrace != null && cachedTrace.TypeOfTrace == TraceType.Spectrum;
            }
        }

        public override bool IsRawSpectrum
        {
            get
            {
                if (IsScalar)
                {
                    return false;
                }
                return cachedTrace != null && cachedTrace.TypeOfTrace == TraceType.RawSpectrum;
            }
        }

        public override bool IsInterferogram
        {
            get
            {
                if (IsScalar)
                {
                    return false;
                }
                return cachedTrace != null && cachedTrace.TypeOfTrace == TraceType.Interferogram;
            }
        }

        public override bool IsRawInterferogram
        {
            get
            {
                if (IsScalar)
                {
                    return false;
                }
                return cachedTrace != null && cachedTrace.TypeOfTrace == TraceType.RawInterferogram;
            }
        }

        /// <summary>
        /// Get the x-axis range that this operation is defined over, only functions are defined over a range, traces would have the x-axis range they are passed by this function.
        /// </summary>
        public override XAxisRange XRange
        {
            get
            {
                if (IsScalar)
                {
                    return XAxisRange.EmptyRange();
                }

                // The range of an array trace is the range of its computed data, not one of its
                // own.
                return CachedResult.data.GetXAxisRange();
            }
        }

        #endregion

        public override string ToString()
        {
            // Saving, restoring and making backups doesn't require being able to find a maths operation from this string (ParsableString() has that job). 
            return string.Empty;
        }
        
        #region IRealTimeOption Members

        public override void OnUpdatedTrace()
        {
            // Not required, because math operation is not triggered by updates, it is triggered by requests.
        }
        #endregion
    }
}
