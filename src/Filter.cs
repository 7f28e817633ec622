/*
 * Implements IIR and moving-average filters for sample streams, all driven by the FilterSetting
 * structs in Setting, NotchFilterSetting and Filter1Hz. Each constructor picks a mode and
 * precomputes coefficients: second-order Butterworth-style sections via the bilinear transform, a
 * two-zero two-pole notch whose zeros sit on the unit circle, or moving-average buffers.
 * OnLineFilter then filters one sample per call and carries its history in the struct arrays
 * between calls, so samples must arrive in order and one instance serves one stream. The Fast*
 * methods reuse the Setting[0] or NotchFilterSetting coefficients over array ranges and keep their
 * history in locals that restart at zero on every call.
 */
using System;

namespace eConnect
{
    public class Filter
    {
        /// <summary>
        /// Up to 50 sections. OnLineFilter uses entries 0 to npoles/2 − 1, the fixed-coefficient
        /// methods use entry 0, FastAllFilter uses entries 0 and 1, and the band-pass constructor
        /// fills entries 0 to 5. FilterSetting is a struct, so every entry exists from the start,
        /// with null p and q arrays until a constructor resizes them.
        /// </summary>
        public FilterSetting[] Setting = new FilterSetting[50];
        /// <summary>
        /// Coefficients and three-slot histories for the single notch section that NotchFiltering
        /// and FastNF use. It is filled by the "NotchFilter" mode of the IIR constructor or by
        /// NotchFilterInit.
        /// </summary>
        public FilterSetting NotchFilterSetting;


        /// <summary>
        /// OnLineFilter runs npoles / 2 second-order sections, so integer division drops an odd
        /// pole: 5 gives two sections.
        /// </summary>
        private int npoles;
        /// <summary>
        /// Selects the path in OnLineFilter: 0 low-pass sections, 1 high-pass sections, 2
        /// ten-sample average, 3 input minus running mean, 4 input minus single-pole low-pass, 5
        /// single notch.
        /// </summary>
        private int Mode;
        /// <summary>
        /// Ring buffer for the Mode 2 ten-sample average. Only indices 0 to 9 are read or written,
        /// and MAFCounter is the next slot to write.
        /// </summary>
        public double[] MAF = new double[20];

        public int MAFCounter;
        /// <summary>
        /// Running total of the values now in StoredSignal. Each step adds the new sample and
        /// subtracts the one it overwrites, so a Mode 3 step costs the same whatever the window
        /// length.
        /// </summary>
        private double Sum;
        private double[] StoredSignal;
        private int AvgCnt;
        public double CutoffFreq;
        public bool IsLessThan1Hz;
        /// <summary>
        /// Window length for the Mode 3 running mean. The window constructor's non-"Lowpass" branch
        /// replaces the default of 500, and AvgCnt wraps at this value.
        /// </summary>
        private int wt = 500;

        /// <summary>
        /// Single-pole section for Mode 4, evaluated as q[0] = a·p[0] − b1·q[1].
        /// </summary>
        public FilterSetting Filter1Hz;
        public FilterSetting[] SettingAll = new FilterSetting[6];

        /// <summary>
        /// Prepares Setting[0] for the fixed-coefficient NotchFilter and NotchFilter4Pole methods.
        /// It gives Setting[0] ten-slot histories filled with Baseline, so the first outputs are
        /// computed against Baseline rather than a zero history. Mode and npoles stay 0 here.
        /// </summary>
        public Filter(double Baseline)
        {
            int i = 0;
            // Array.Resize on a null array allocates a new array of the given length, which is how
            // these histories first come into being.
            Array.Resize(ref Setting[i].p, 10);
            Array.Resize(ref Setting[i].q, 10);
            Setting[i].p[0] = Baseline;
            Setting[i].p[1] = Baseline;
            Setting[i].p[2] = Baseline;
            Setting[i].p[3] = Baseline;
            Setting[i].p[4] = Baseline;
            Setting[i].p[5] = Baseline;
            Setting[i].p[6] = Baseline;
            Setting[i].p[7] = Baseline;
            Setting[i].p[8] = Baseline;
            Setting[i].p[9] = Baseline;
            Setting[i].q[0] = Baseline;
            Setting[i].q[1] = Baseline;
            Setting[i].q[2] = Baseline;
            Setting[i].q[3] = Baseline;
            Setting[i].q[4] = Baseline;
            Setting[i].q[5] = Baseline;
            Setting[i].q[6] = Baseline;
            Setting[i].q[7] = Baseline;
            Setting[i].q[8] = Baseline;
            Setting[i].q[9] = Baseline;
        }

        /// <summary>
        /// "Lowpass" chooses the fixed ten-sample average (Mode 2) and ignores
        /// MovingAvrageWindowLength. Any other string chooses Mode 3, which subtracts the mean of
        /// the last wt inputs; the cast truncates the length, so 250.7 gives wt = 250.
        /// </summary>
        public Filter(double MovingAvrageWindowLength, string FilterMode)
        {
            if (FilterMode == "Lowpass")
            {
                Mode = 2;
            }
            else
            {
                Sum = 0;
                wt = (int)MovingAvrageWindowLength;
                // The buffer starts zeroed, so until wt samples have arrived the mean is taken as
                // if the earlier samples were zero.
                StoredSignal = new double[wt];
                AvgCnt = 0;
                Mode = 3;
            }
        }

        /// <summary>
        /// f3db is a frequency given as a fraction of the sampling rate (0 to 0.5), and PoleNumbers
        /// sets how many sections are built. "Lowpass" gives Mode 0, "NotchFilter" gives Mode 5,
        /// and any other string, including null, gives Mode 1 (high-pass). Baseline seeds the
        /// filter histories.
        /// </summary>
        public Filter(double f3db, int PoleNumbers, string FilterMode, double Baseline)
        {
            CutoffFreq = f3db;
            IsLessThan1Hz = false;

            int i = 0;
            npoles = PoleNumbers;
            if (FilterMode == "Lowpass")
            {
                Mode = 0;
            }
            else if (FilterMode == "NotchFilter")
            {
                Mode = 5;
            }
            else
            {
                Mode = 1;
            }

            // Modes 0 and 1 build npoles/2 biquad sections here; Mode 5 goes to the notch branch
            // below.
            if (Mode < 3)
            {
                for (i = 0; i < (npoles / 2); i++)
                {
                    // OnLineFilter reads and writes only slots 0 to 2 of these 32-slot histories.
                    Array.Resize(ref Setting[i].p, 32);
                    Array.Resize(ref Setting[i].q, 32);
                    if (Mode == 0)
                    {
                        // Prewarps the cutoff for the bilinear transform, r = 2·tan(π·f). Worked
                        // case with f3db = 0.25, npoles = 2 and i = 0: r = 2, theta = π/4, scale =
                        // 4 + 5.657 + 4 = 13.657, a = 4/13.657 ≈ 0.2929, b1 = 0, b2 ≈ 0.1716.
                        Setting[i].r = 2.0 * Math.Tan(Math.PI * Math.Abs(f3db));
                        // Butterworth pole angle for section i. With npoles = 4, section 0 gets
                        // π/8 and section 1 gets 3π/8, so each section has its own damping.
                        Setting[i].theta = (Math.PI) * (2.0 * i + 1.0) / (2 * npoles);
                        Setting[i].scale = 4.0 + (4.0 * Setting[i].r * Math.Sin(Setting[i].theta)) + (Setting[i].r * Setting[i].r);
                        // Numerator gain for the low-pass. With the (1, 2, 1) taps in
                        // OnLineFilter, the DC gain is 4a/(1 + b1 + b2), which these formulas make
                        // exactly 1 (0.2929·4/1.1716 in the worked case).
                        Setting[i].a = Setting[i].r * Setting[i].r / Setting[i].scale;
                        Setting[i].b1 = (2.0 * Setting[i].r * Setting[i].r - 8.0) / Setting[i].scale;
                        Setting[i].b2 = (4.0 - 4.0 * Setting[i].r * Math.Sin(Setting[i].theta) + Setting[i].r * Setting[i].r) / Setting[i].scale;


                        // Only p[0], p[1], q[1] and q[2] need seeding, because OnLineFilter shifts
                        // p[1] into p[2] and writes q[0] fresh before reading any of them.
                        Setting[i].p[1] = Baseline;
                        Setting[i].p[0] = Baseline;
                        Setting[i].q[2] = Baseline;
                        Setting[i].q[1] = Baseline;
                    }
                    else
                    {
                        Setting[i].r = 2.0 * Math.Tan(Math.PI * Math.Abs(f3db));
                        Setting[i].theta = (Math.PI) * (2.0 * i + 1.0) / (2 * npoles);
                        Setting[i].scale = 4.0 + (4.0 * Setting[i].r * Math.Sin(Setting[i].theta)) + (Setting[i].r * Setting[i].r);
                        // Numerator gain for the high-pass. With the (1, −2, 1) taps the DC output
                        // is zero, and the gain at half the sampling rate, 4a/(1 − b1 + b2), works
                        // out to exactly 1.
                        Setting[i].a = 4.0 / Setting[i].scale;
                        Setting[i].b1 = (2.0 * Setting[i].r * Setting[i].r - 8.0) / Setting[i].scale;
                        Setting[i].b2 = (4.0 - 4.0 * Setting[i].r * Math.Sin(Setting[i].theta) + Setting[i].r * Setting[i].r) / Setting[i].scale;



                        Setting[i].p[1] = Baseline;
                        Setting[i].p[0] = Baseline;
                        Setting[i].q[2] = Baseline;
                        Setting[i].q[1] = Baseline;


                    }

                }

            }
            else
            {
                if (Mode == 5)
                {
                    // D sets how far the poles sit inside the unit circle: B = 1 − 3·0.0066 =
                    // 0.9802 is the pole radius. The zeros lie on the circle at ±2π·f3db, so the
                    // gain falls to zero at f3db, and a larger D widens the notch.
                    double D = 0.0066;
                    double B = 1 - 3 * D;
                    // A scales the numerator so the DC gain, A(2 − 2cos ω)/(1 − b1 − b2), is
                    // exactly 1. For example, f3db = 0.25 gives cos ω = 0, A ≈ 0.9804, a1 = 0, b1
                    // = 0 and b2 ≈ −0.9608.
                    double A = (1 + B * B - 2 * B * Math.Cos(2 * Math.PI * f3db)) / (2 - 2 * Math.Cos(2 * Math.PI * f3db));


                    NotchFilterSetting.a = A;
                    NotchFilterSetting.a1 = -2.0 * A * Math.Cos(2 * Math.PI * f3db);
                    NotchFilterSetting.a2 = A;
                    // The notch adds its feedback terms instead of subtracting them as the
                    // Butterworth sections do, which is why b2 is stored negative.
                    NotchFilterSetting.b1 = 2 * B * Math.Cos(2 * Math.PI * f3db);
                    NotchFilterSetting.b2 = -B * B;

                    // Three slots hold the current value and the two before it, matching the
                    // shifts in NotchFiltering.
                    Array.Resize(ref NotchFilterSetting.p, 3);
                    Array.Resize(ref NotchFilterSetting.q, 3);

                    NotchFilterSetting.p[1] = Baseline;
                    NotchFilterSetting.p[0] = Baseline;
                    NotchFilterSetting.q[2] = Baseline;
                    NotchFilterSetting.q[1] = Baseline;
                }
                else
                {
                    if (Mode == 4)
                    {
                        double q = 0.7;
                        double A = (1.0 - q * Math.Cos(2 * Math.PI * f3db) - Math.Sqrt(2 * q * (1.0 - Math.Cos(2 * Math.PI * f3db)) - Math.Pow(q * Math.Sin(2 * Math.PI * f3db), 2)))
                            / (1 - q);

                        // With b1 = −A, the Mode 4 update becomes (1 − A)·input + A·previous
                        // output, which passes a constant input unchanged.
                        Filter1Hz.a = 1.0 - A;
                        Filter1Hz.b1 = -A;
                        Array.Resize(ref Filter1Hz.p, 3);
                        Array.Resize(ref Filter1Hz.q, 3);

                        Filter1Hz.p[1] = Baseline;
                        Filter1Hz.p[0] = Baseline;
                        Filter1Hz.q[2] = Baseline;
                        Filter1Hz.q[1] = Baseline;
                    }
                }
            }
        }

        /// <summary>
        /// Fixed-coefficient filter over the ten-slot history in Setting[0], which the Baseline
        /// constructor prepares. The Mode argument, not the field, decides the path: 1 filters and
        /// anything else passes Input through. Input is divided by scale before it enters the
        /// history. Both histories shift toward index 0, so p[8] and q[8] hold the newest values
        /// and the new q[8] is the output.
        /// </summary>
        private double NotchFilter4Pole(int Mode, double Input)
        {
            double DataOut = 0;

            if (Mode == 1)
            {


                double scale = 1.256779951;



                Setting[0].p[0] = Setting[0].p[1];
                Setting[0].p[1] = Setting[0].p[2];
                Setting[0].p[2] = Setting[0].p[3];
                Setting[0].p[3] = Setting[0].p[4];
                Setting[0].p[4] = Setting[0].p[5];
                Setting[0].p[5] = Setting[0].p[6];
                Setting[0].p[6] = Setting[0].p[7];
                Setting[0].p[7] = Setting[0].p[8];
                Setting[0].p[8] = Input / scale;

                Setting[0].q[0] = Setting[0].q[1];
                Setting[0].q[1] = Setting[0].q[2];
                Setting[0].q[2] = Setting[0].q[3];
                Setting[0].q[3] = Setting[0].q[4];
                Setting[0].q[4] = Setting[0].q[5];
                Setting[0].q[5] = Setting[0].q[6];
                Setting[0].q[6] = Setting[0].q[7];
                Setting[0].q[7] = Setting[0].q[8];


                // Weighted sum of the nine stored inputs and the eight previous outputs. The input
                // weights pair symmetric slots: p[0] with p[8], p[1] with p[7], and so on.
                Setting[0].q[8] = Setting[0].p[0] + Setting[0].p[8] -
                    7.99984215 * (Setting[0].p[1] + Setting[0].p[7]) +
                    27.999052909 * (Setting[0].p[2] + Setting[0].p[6])
                    - 55.997632288 * (Setting[0].p[3] + Setting[0].p[5]) +
                    +69.996843056 * Setting[0].p[4]
                    + (-0.9993434654 * Setting[0].q[0]) + 7.9952462832 * Setting[0].q[1]
                    + (-27.985264856 * Setting[0].q[2]) + 55.974651316 * Setting[0].q[3]
                    + (-69.973861071 * Setting[0].q[4]) + 55.983842411 * Setting[0].q[5]
                    + (-27.994456029 * Setting[0].q[6]) + 7.9991854128 * Setting[0].q[7];

                DataOut = Setting[0].q[8];
            }
            else DataOut = Input;
            return (DataOut);
        }
        /// <summary>
        /// Works like NotchFilter4Pole over a five-slot window: p[4] and q[4] are the newest
        /// values. The input weights are symmetric about p[2], and x1 to x4 weight the outputs from
        /// q[0] (oldest) to q[3].
        /// </summary>
        private double NotchFilter(int Mode, double Input)
        {
            double DataOut = 0;

            if (Mode == 1)
            {

                // q:-1 -- q:-2 --- q:-3 --- q:-4 --- q:-5 --- q:-6 --- q:-7 --- q:-8
                // p:-1 -- p:-2 --- p:-3 --- p:-4 --- p:-5 --- p:-6 --- p:-7 --- p:-8


                double scale = 1.000177533;
                double m1 = 3.999921075;
                double m2 = 5.9998421516;
                double x1 = -0.9996446325;
                double x2 = 3.9988549305;
                double x3 = -5.9987759509;
                double x4 = 3.9995656514;

                Setting[0].p[0] = Setting[0].p[1];
                Setting[0].p[1] = Setting[0].p[2];
                Setting[0].p[2] = Setting[0].p[3];
                Setting[0].p[3] = Setting[0].p[4];
                Setting[0].p[4] = Input / scale;
                Setting[0].q[0] = Setting[0].q[1];
                Setting[0].q[1] = Setting[0].q[2];
                Setting[0].q[2] = Setting[0].q[3];
                Setting[0].q[3] = Setting[0].q[4];
                Setting[0].q[4] = Setting[0].p[0] + Setting[0].p[4] - m1 * (Setting[0].p[1] + Setting[0].p[3]) + m2 * Setting[0].p[2] + x1 * Setting[0].q[0] + x2 * Setting[0].q[1] + x3 * Setting[0].q[2] + x4 * Setting[0].q[3];

                DataOut = Setting[0].q[4];
            }

            else DataOut = Input;
            return (DataOut);
        }
        /// <summary>
        /// Recomputes the notch coefficients for Notchfrequency divided by 1000 (50 becomes 0.05)
        /// and reseeds the histories with Baseline. It does not allocate p and q, so
        /// NotchFilterSetting must already have three-slot arrays, as the "NotchFilter" constructor
        /// mode creates.
        /// </summary>
        public void NotchFilterInit(double Notchfrequency, double Baseline)
        {


            double D = 0.0066;
            double B = 1 - 3 * D;
            double f3db = Notchfrequency / 1000;
            double A = (1 + B * B - 2 * B * Math.Cos(2 * Math.PI * f3db)) / (2 - 2 * Math.Cos(2 * Math.PI * f3db));


            NotchFilterSetting.a = A;
            NotchFilterSetting.a1 = -2.0 * A * Math.Cos(2 * Math.PI * f3db);
            NotchFilterSetting.a2 = A;
            NotchFilterSetting.b1 = 2 * B * Math.Cos(2 * Math.PI * f3db);
            NotchFilterSetting.b2 = -B * B;


            NotchFilterSetting.p[1] = Baseline;
            NotchFilterSetting.p[0] = Baseline;
            NotchFilterSetting.q[2] = Baseline;
            NotchFilterSetting.q[1] = Baseline;
        }

        /// <summary>
        /// One step of the notch difference equation. The older inputs shift up and the new input
        /// enters p[0], q[0] is computed from three inputs and two earlier outputs, and then the
        /// outputs shift so the next call finds this result in q[1].
        /// </summary>
        public double NotchFiltering(double Input)
        {
            double Output = Input;
            NotchFilterSetting.p[2] = NotchFilterSetting.p[1];
            NotchFilterSetting.p[1] = NotchFilterSetting.p[0];
            NotchFilterSetting.p[0] = Output;

            NotchFilterSetting.q[0] = NotchFilterSetting.a * NotchFilterSetting.p[0] + NotchFilterSetting.a1 * NotchFilterSetting.p[1] + NotchFilterSetting.a2 * NotchFilterSetting.p[2]
                + NotchFilterSetting.b1 * NotchFilterSetting.q[1] + NotchFilterSetting.b2 * NotchFilterSetting.q[2];

            NotchFilterSetting.q[2] = NotchFilterSetting.q[1];
            NotchFilterSetting.q[1] = NotchFilterSetting.q[0];

            Output = NotchFilterSetting.q[0];
            return (Output);
        }

        /// <summary>
        /// Filters Input[n1] to Input[n2 − 1] in place. The NotchFilterSetting history carries over
        /// between calls, so consecutive ranges are filtered as one continuous stream.
        /// </summary>
        public void FastNotchFilter(ref double[] Input, int n1, int n2)
        {
            for (int i = n1; i < n2; i++)
                Input[i] = NotchFiltering(Input[i]);

        }
        /// <summary>
        /// Filters one sample according to Mode and returns the result. The history lives in the
        /// instance, so calls must come in sample order, and for any given Mode at most one of the
        /// blocks below runs.
        /// </summary>
        public double OnLineFilter(double Input)
        {
            double DataOut = Input;
            if (Mode < 2)
            {
                // Sections run in series: each section's output, DataOut, becomes the next
                // section's input, so npoles = 4 runs two biquads one after the other.
                for (int i = 0; i < (npoles / 2); i++)
                {
                    Setting[i].p[2] = Setting[i].p[1];
                    Setting[i].p[1] = Setting[i].p[0];
                    Setting[i].p[0] = DataOut;
                    if (Mode == 0)
                    {
                        Setting[i].q[0] = Setting[i].a * (Setting[i].p[0] + 2.0 * Setting[i].p[1] + Setting[i].p[2]) - Setting[i].b1 * Setting[i].q[1] - Setting[i].b2 * Setting[i].q[2];
                    }
                    else if (Mode == 4)
                    {
                        Setting[i].q[0] = Setting[i].a * Setting[i].p[0] + Setting[i].b1 * Setting[i].q[1] + Setting[i].b2 * Setting[i].q[2];

                    }
                    else
                    {

                        Setting[i].q[0] = Setting[i].a * (Setting[i].p[0] - 2.0 * Setting[i].p[1] + Setting[i].p[2]) - Setting[i].b1 * Setting[i].q[1] - Setting[i].b2 * Setting[i].q[2];



                    }
                    Setting[i].q[2] = Setting[i].q[1];
                    Setting[i].q[1] = Setting[i].q[0];
                    DataOut = Setting[i].q[0];
                }
                // Subtracting the low-pass output from the input gives its high-pass complement.
                // The IIR constructor sets this flag to false.
                if (IsLessThan1Hz)
                    DataOut = Input - DataOut;
            }
            if (Mode == 3)
            {
                // Example with wt = 4 and inputs 8, 8, 8, 8: Sum climbs 8, 16, 24, 32, so the
                // outputs are 6, 4, 2, 0, and a steady input settles at zero.
                Sum += Input;
                Sum -= StoredSignal[AvgCnt];
                StoredSignal[AvgCnt] = Input;
                AvgCnt += 1;
                if (AvgCnt >= wt) AvgCnt = 0;
                DataOut = Input - Sum / wt;

            }
            if (Mode == 5)
                DataOut = NotchFiltering(Input);
            if (Mode == 2)
            {
                // Averages the ten most recent inputs and counts unfilled slots as zero, so a
                // constant 5 gives 0.5, 1.0 and so on until the tenth call reaches 5.
                DataOut = 0;
                MAF[MAFCounter] = Input;
                MAFCounter++;
                if (MAFCounter >= 10) MAFCounter = 0;
                for (int i = 0; i < 10; i++)
                {
                    DataOut += MAF[i];
                }
                DataOut /= 10;
            }

            if (Mode == 4)
            {

                // Only p[0] and q[1] affect the result. The smoothed value is (1 − A)·Input +
                // A·previous, and the method returns Input minus that value.
                Filter1Hz.p[2] = Filter1Hz.p[1];
                Filter1Hz.p[1] = Filter1Hz.p[0];
                Filter1Hz.p[0] = DataOut;

                Filter1Hz.q[0] = Filter1Hz.a * Filter1Hz.p[0] - (Filter1Hz.b1) * Filter1Hz.q[1];
                Filter1Hz.q[1] = Filter1Hz.q[0];

                DataOut = Filter1Hz.q[0];
                DataOut = Input - DataOut;
            }
            return (DataOut);

        }

        /// <summary>
        /// Runs one sample through Setting[0] as a low-pass and then through Setting[1] as a
        /// high-pass, giving the band-pass set up by the three-frequency constructor. Its history
        /// is kept in the scalar fields p0 to q2 rather than the p and q arrays, so it shares no
        /// state with OnLineFilter.
        /// </summary>
        public void FastAllFilter(ref double Data)
        {
            Setting[0].p2 = Setting[0].p1;
            Setting[0].p1 = Setting[0].p0;
            Setting[0].p0 = Data;
            Setting[0].q0 = Setting[0].a * (Setting[0].p0 + 2.0 * Setting[0].p1 + Setting[0].p2) - Setting[0].b1 * Setting[0].q1 - Setting[0].b2 * Setting[0].q2;
            Setting[0].q2 = Setting[0].q1;
            Setting[0].q1 = Setting[0].q0;
            Data = Setting[0].q0;

            Setting[1].p2 = Setting[1].p1;
            Setting[1].p1 = Setting[1].p0;
            Setting[1].p0 = Data;
            Setting[1].q0 = Setting[1].a * (Setting[1].p0 - 2.0 * Setting[1].p1 + Setting[1].p2) - Setting[1].b1 * Setting[1].q1 - Setting[1].b2 * Setting[1].q2;
            Setting[1].q2 = Setting[1].q1;
            Setting[1].q1 = Setting[1].q0;
            Data = Setting[1].q0;
        }

        /// <summary>
        /// Applies the Setting[0] coefficients as a high-pass with taps (1, −2, 1) to Data[n1]
        /// through Data[n2 − 1] in place. The history starts at zero on every call, so each block
        /// restarts the filter, and the int cast truncates each result toward zero.
        /// </summary>
        public void Fast2PHPF(ref int[] Data, int n1, int n2)
        {
            double p1 = 0, p2 = 0, p3 = 0, pp = 0, qq = 0, qqp = 0;
            double b1, b2, a0;
            b1 = Setting[0].b1;
            b2 = Setting[0].b2;
            a0 = Setting[0].a;
            for (int i = n1; i < n2; i++)
            {
                p3 = p2;
                p2 = p1;

                p1 = Data[i];
                pp = a0 * (p1 - 2.0 * p2 + p3)
                    - b1 * qq - b2 * qqp;

                qqp = qq;
                qq = pp;
                Data[i] = (int)pp;
            }
        }
        /// <summary>
        /// Works like the three-argument overload, but first runs the filter backward over the
        /// start of the data without writing anything, so the forward pass begins with that
        /// history. n3 is capped at n2.
        /// </summary>
        public void Fast2PHPF(ref int[] Data, int n1, int n2, int n3)
        {
            double p1 = 0, p2 = 0, p3 = 0, pp = 0, qq = 0, qqp = 0;
            double b1, b2, a0;
            b1 = Setting[0].b1;
            b2 = Setting[0].b2;
            a0 = Setting[0].a;
            if (n3 > n2)
                n3 = n2;
            for (int i = n1; i < n3; i++)
            {
                p3 = p2;
                p2 = p1;

                // The index n3 − i − 1 walks downward: with n1 = 0 and n3 = 3 it reads Data[2],
                // Data[1], Data[0], so the forward pass begins just after the filter has seen
                // Data[0].
                p1 = Data[n3 - i - 1];
                pp = a0 * (p1 - 2.0 * p2 + p3)
                    - b1 * qq - b2 * qqp;

                qqp = qq;
                qq = pp;
            }
            for (int i = n1; i < n2; i++)
            {
                p3 = p2;
                p2 = p1;

                p1 = Data[i];
                pp = a0 * (p1 - 2.0 * p2 + p3)
                    - b1 * qq - b2 * qqp;

                qqp = qq;
                qq = pp;
                Data[i] = (int)pp;
            }

        }

        /// <summary>
        /// Low-pass counterpart of Fast2PHPF with taps (1, 2, 1). It has the same zero start,
        /// in-place writes and int truncation.
        /// </summary>
        public void Fast2PLPF(ref int[] Data, int n1, int n2)
        {
            double p1 = 0, p2 = 0, p3 = 0, pp = 0, qq = 0, qqp = 0;
            double b1, b2, a0;
            b1 = Setting[0].b1;
            b2 = Setting[0].b2;
            a0 = Setting[0].a;
            for (int i = n1; i < n2; i++)
            {
                p3 = p2;
                p2 = p1;

                p1 = Data[i];
                pp = a0 * (p1 + 2.0 * p2 + p3)
                    - b1 * qq - b2 * qqp;

                qqp = qq;
                qq = pp;
                Data[i] = (int)pp;
            }
        }

        /// <summary>
        /// Applies the NotchFilterSetting coefficients to an int range. Unlike NotchFiltering, the
        /// history starts at zero on every call and the stored histories are left untouched.
        /// </summary>
        public void FastNF(ref int[] Data, int n1, int n2)
        {
            double p1 = 0, p2 = 0, p3 = 0, pp = 0, qq = 0, qqp = 0;

            double b1, b2, x0, x1, x2;
            b1 = NotchFilterSetting.b1;
            b2 = NotchFilterSetting.b2;

            x0 = NotchFilterSetting.a;
            x1 = NotchFilterSetting.a1;
            x2 = NotchFilterSetting.a2;

            for (int i = n1; i < n2; i++)
            {
                p3 = p2;
                p2 = p1;

                p1 = Data[i];
                pp = x0 * p1 + x1 * p2 + x2 * p3
                    + b1 * qq + b2 * qqp;

                qqp = qq;
                qq = pp;
                Data[i] = (int)pp;
            }

        }

        /// <summary>
        /// Double version of the primed high-pass; results are stored without truncation.
        /// </summary>
        public void Fast2PHPF(ref double[] Data, int n1, int n2, int n3)
        {
            double p1 = 0, p2 = 0, p3 = 0, pp = 0, qq = 0, qqp = 0;
            double b1, b2, a0;
            b1 = Setting[0].b1;
            b2 = Setting[0].b2;
            a0 = Setting[0].a;
            if (n3 > n2)
                n3 = n2;
            for (int i = n1; i < n3; i++)
            {
                p3 = p2;
                p2 = p1;

                p1 = Data[n3 - i - 1];
                pp = a0 * (p1 - 2.0 * p2 + p3)
                    - b1 * qq - b2 * qqp;

                qqp = qq;
                qq = pp;

            }
            for (int i = n1; i < n2; i++)
            {
                p3 = p2;
                p2 = p1;

                p1 = Data[i];
                pp = a0 * (p1 - 2.0 * p2 + p3)
                    - b1 * qq - b2 * qqp;

                qqp = qq;
                qq = pp;
                Data[i] = pp;
            }

        }

        /// <summary>
        /// Double version of Fast2PLPF; results are stored without truncation.
        /// </summary>
        public void Fast2PLPF(ref double[] Data, int n1, int n2)
        {
            double p1 = 0, p2 = 0, p3 = 0, pp = 0, qq = 0, qqp = 0;
            double b1, b2, a0;
            b1 = Setting[0].b1;
            b2 = Setting[0].b2;
            a0 = Setting[0].a;
            for (int i = n1; i < n2; i++)
            {
                p3 = p2;
                p2 = p1;

                p1 = Data[i];
                pp = a0 * (p1 + 2.0 * p2 + p3)
                    - b1 * qq - b2 * qqp;

                qqp = qq;
                qq = pp;
                Data[i] = pp;
            }
        }

        /// <summary>
        /// Computes the same ten-sample average as Mode 2 of OnLineFilter and shares MAF and
        /// MAFCounter with it, so calls to both feed one buffer.
        /// </summary>
        private double MovingAverageFilter(double Input)
        {
            double outputData = 0;

            MAF[MAFCounter] = Input;
            MAFCounter++;

            if (MAFCounter >= 10) MAFCounter = 0;

            for (int k = 0; k < 10; k++)
            {
                outputData += MAF[k];
            }

            outputData /= 10;

            return (outputData);
        }

        /// <summary>
        /// Does the same running-mean subtraction as Mode 3 of OnLineFilter and shares Sum,
        /// StoredSignal and AvgCnt with it. StoredSignal exists only after the window constructor's
        /// non-"Lowpass" branch.
        /// </summary>
        private double HPMovingAvrageFilter(double Input)
        {
            double DataOut = 0;

            Sum += Input;
            Sum -= StoredSignal[AvgCnt];
            StoredSignal[AvgCnt] = Input;
            AvgCnt += 1;
            if (AvgCnt >= wt) AvgCnt = 0;
            DataOut = Input - Sum / wt;

            return (DataOut);

        }

        /// <summary>
        /// Sets Setting[0] as a low-pass at LPFfreq and Setting[1] as a high-pass at HPFfreq, both
        /// second-order with theta = π/4. When ACfilter is nonzero, it also puts notches at 1, 2, 3
        /// and 4 times ACfilter in Setting[2] to Setting[5]. All frequencies are fractions of the
        /// sampling rate.
        /// </summary>
        public Filter(double HPFfreq, double LPFfreq, double ACfilter)//Banspass Filter
        {
            int n = 0;
            npoles = 2;
            int i;
            // Clears the scalar histories that FastAllFilter uses, for the six sections this
            // constructor can fill.
            for (int j = 0; j < 6; j++)
            {
                Setting[j].p0 = 0;
                Setting[j].q0 = 0;
                Setting[j].p1 = 0;
                Setting[j].q1 = 0;
                Setting[j].p2 = 0;
                Setting[j].q2 = 0;
                Setting[j].p3 = 0;
                Setting[j].q3 = 0;
            }

            /* LPF filter Setting[0] */
            i = 0;
            Setting[i].r = 2.0 * Math.Tan(Math.PI * Math.Abs(LPFfreq));
            Setting[i].theta = (Math.PI) * (2.0 * n + 1.0) / (2 * npoles);
            Setting[i].scale = 4.0 + (4.0 * Setting[i].r * Math.Sin(Setting[i].theta)) + (Setting[i].r * Setting[i].r);
            Setting[i].a = Setting[i].r * Setting[i].r / Setting[i].scale;
            Setting[i].b1 = (2.0 * Setting[i].r * Setting[i].r - 8.0) / Setting[i].scale;
            Setting[i].b2 = (4.0 - 4.0 * Setting[i].r * Math.Sin(Setting[i].theta) + Setting[i].r * Setting[i].r) / Setting[i].scale;

            /* HPF filter Setting[1] */
            i = 1;
            Setting[i].r = 2.0 * Math.Tan(Math.PI * Math.Abs(HPFfreq));
            Setting[i].theta = (Math.PI) * (2.0 * n + 1.0) / (2 * npoles);
            Setting[i].scale = 4.0 + (4.0 * Setting[i].r * Math.Sin(Setting[i].theta)) + (Setting[i].r * Setting[i].r);
            Setting[i].a = 4.0 / Setting[i].scale;
            Setting[i].b1 = (2.0 * Setting[i].r * Setting[i].r - 8.0) / Setting[i].scale;
            Setting[i].b2 = (4.0 - 4.0 * Setting[i].r * Math.Sin(Setting[i].theta) + Setting[i].r * Setting[i].r) / Setting[i].scale;


            // Notch filter at the base frequency
            if (ACfilter != 0)
            {
                // These notches need a nonzero ACfilter, because a frequency of 0 makes 2 −
                // 2cos(0) zero in the denominator of A. For example, ACfilter = 0.1 puts notches
                // at 0.1, 0.2, 0.3 and 0.4.
                double D = 0.0066;
                double B = 1 - 3 * D;
                double A = (1 + B * B - 2 * B * Math.Cos(2 * Math.PI * ACfilter)) / (2 - 2 * Math.Cos(2 * Math.PI * ACfilter));
                i = 2;
                Setting[i].a = A;
                Setting[i].a1 = -2.0 * A * Math.Cos(2 * Math.PI * ACfilter);
                Setting[i].a2 = A;
                Setting[i].b1 = 2 * B * Math.Cos(2 * Math.PI * ACfilter);
                Setting[i].b2 = -B * B;

                // Notch filter at the 2nd harmonic
                D = 0.0066;
                B = 1 - 3 * D;
                A = (1 + B * B - 2 * B * Math.Cos(2 * Math.PI * ACfilter * 2)) / (2 - 2 * Math.Cos(2 * Math.PI * ACfilter * 2));
                i = 3;
                Setting[i].a = A;
                Setting[i].a1 = -2.0 * A * Math.Cos(2 * Math.PI * ACfilter * 2);
                Setting[i].a2 = A;
                Setting[i].b1 = 2 * B * Math.Cos(2 * Math.PI * ACfilter * 2);
                Setting[i].b2 = -B * B;

                // Notch filter at the 3rd harmonic
                D = 0.0066;
                B = 1 - 3 * D;
                A = (1 + B * B - 2 * B * Math.Cos(2 * Math.PI * ACfilter * 3)) / (2 - 2 * Math.Cos(2 * Math.PI * ACfilter * 3));
                i = 4;
                Setting[i].a = A;
                Setting[i].a1 = -2.0 * A * Math.Cos(2 * Math.PI * ACfilter * 3);
                Setting[i].a2 = A;
                Setting[i].b1 = 2 * B * Math.Cos(2 * Math.PI * ACfilter * 3);
                Setting[i].b2 = -B * B;

                // Notch filter at the 4th harmonic
                D = 0.0066;
                B = 1 - 3 * D;
                A = (1 + B * B - 2 * B * Math.Cos(2 * Math.PI * ACfilter * 4)) / (2 - 2 * Math.Cos(2 * Math.PI * ACfilter * 4));
                i = 5;
                Setting[i].a = A;
                Setting[i].a1 = -2.0 * A * Math.Cos(2 * Math.PI * ACfilter * 4);
                Setting[i].a2 = A;
                Setting[i].b1 = 2 * B * Math.Cos(2 * Math.PI * ACfilter * 4);
                Setting[i].b2 = -B * B;
            }

        }

        /// <summary>
        /// One filter section. The p and q arrays and the scalars p0 to q3 are input and output
        /// histories used by different methods, r, theta and scale are intermediates, a, b1 and b2
        /// are the biquad weights, and a1 and a2 are the extra notch numerator weights. Because it
        /// is a struct, Setting entries are changed in place through the array index.
        /// </summary>
        public struct FilterSetting
        {
            public double p0, p1, p2, p3, q0, q1, q2, q3;
            public double[] p, q;
            public double r, scale, theta, a, b1, b2, a1, a2;
        }
    }
}
