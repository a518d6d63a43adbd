/*
 * Carries an old and a new coordinate for a move notification, plus an integer Identifyer that the
 * two-argument constructor sets to 0.
 */
using System;

namespace LinePlot {
    public class MoveEventArgs : EventArgs {
        public MoveEventArgs(double oldValue, double newValue, int identifyer) {
            this.OldValue = oldValue;
            this.NewValue = newValue;
            this.Identifyer = identifyer;
        }

        /// <summary>
        /// The movable shapes in this document raise it with the single axis that changed: X if X
        /// moved, otherwise Y.
        /// </summary>
        public MoveEventArgs(double oldValue, double newValue) {
            this.OldValue = oldValue;
            this.NewValue = newValue;
            this.Identifyer = 0;
        }

        public double OldValue {
            get {
                return this.m_oldValue;
            }
            set {
                this.m_oldValue = value;
            }
        }

        public double NewValue {
            get {
                return this.m_newValue;
            }
            set {
                this.m_newValue = value;
            }
        }

        public int Identifyer {
            get {
                return this.m_identifyer;
            }
            set {
                this.m_identifyer = value;
            }
        }

        private double m_oldValue;
        private double m_newValue;
        private int m_identifyer;
    }
}
