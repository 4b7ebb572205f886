/*
 * Estimates how fast a value is changing from its latest step and the time since the update before
 * it. Callers either add a delta with UpdateIncrement or set an absolute value with Update. Both
 * store the step and, if the clock has moved on, the elapsed interval. CurrentSpeed divides the
 * last step by that interval, so check SpeedDefined first, because right after Reset the interval
 * is zero.
 */
using System;

namespace NarrowItDown.Controls {
    public class Speedometer {
        private DateTime _lastUpdate;
        private double _lastValue;
        private double _lastIncrement;
        private TimeSpan _lastInterval;

        public Speedometer() {
            Reset(0);
        }

        public void Reset(double fValue) {
            _lastUpdate = DateTime.Now;
            _lastValue = fValue;
            _lastIncrement = 0;
            _lastInterval = new TimeSpan(0);
        }

        public void UpdateIncrement(double fDeltaValue) {
            DateTime current = DateTime.Now;
            // Two updates within the same tick keep the previous interval instead of measuring
            // zero time.
            if (current.Ticks != _lastUpdate.Ticks) {
                _lastInterval = current.Subtract(_lastUpdate);
                _lastUpdate = current;
            }
            _lastValue += fDeltaValue;
            _lastIncrement = fDeltaValue;
        }

        public void Update(double fNewValue) {
            DateTime current = DateTime.Now;
            if (current.Ticks != _lastUpdate.Ticks) {
                _lastInterval = current.Subtract(_lastUpdate);
                _lastUpdate = current;
            }
            _lastIncrement = fNewValue - LastValue;
            _lastValue = fNewValue;
        }

        public double LastValue {
            get { return _lastValue; }
        }

        public double CurrentSpeed {
            // The result is in units per second; a step of 30 after 0.1 s gives 300.
            get { return _lastIncrement/_lastInterval.TotalSeconds; }
        }

        public bool SpeedDefined {
            // Any interval above ten microseconds counts as measured.
            get { return _lastInterval.TotalSeconds > 0.00001; }
        }
    }

}
