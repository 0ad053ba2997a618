/*
 * Runs an adaptive up-down staircase over yes/no responses. Each AddResponse call records a
 * response at a level, and the chosen method decides how many same answers in a row tell the
 * caller to move up or down. Changes of direction count as reversals, and the levels where they
 * happen are kept. Once PrimaryReversals is reached, the returned action becomes a step size
 * change, the counters reset and a secondary phase begins. In that phase the standard error of the
 * reversal levels is recomputed on every response, and the stop rule decides when to return
 * Complete.
 */
using System;
using System.Collections;

namespace AdaptiveResponse
{
    public class AR
    {
        public double standardDev;
        public double standardError;
        private ArrayList responses;
        private ArrayList ReversalLevels;
        public int Reversals;
        private StepType stepType;
        /// <summary>
        /// 0 before any return, 1 after a NegativeReturn, 2 after a PositiveReturn; a reversal is
        /// counted only when it flips between 1 and 2.
        /// </summary>
        private int Direction;
        private ARMethod method;
        private int CurrentLevel;
        /// <summary>
        /// Counts consecutive answers on the side that needs two in a row: true for Seventy, false
        /// for Thirty. A return on the other side resets it.
        /// </summary>
        private int nCount;
        public bool LastResponse;
        public bool ForceComplete;
        public int Mode;
        /// <summary>
        /// Set true only by TrueResponse during the current call, so the stop rule can end the run
        /// only on a true response.
        /// </summary>
        private bool bStopable;

        public int nStepSize = 5;
        public double StdErrVal = 1.8;
        public int PrimaryReversals = 5; //5
        public int NumOfReversals = 6; //6

        public ARMethod Method
        {
            get
            {
                return method;
            }
            set
            {
                method = value;
            }
        }
        public ArrayList Responses
        {
            get
            {
                return responses;
            }
        }
        public AR()
        {
            standardError = 0.00;
            responses = new ArrayList();
            ReversalLevels = new ArrayList();
            Reversals = 0;
            stepType = StepType.Primary;
            Direction = 0;
            method = ARMethod.Fifty;
            CurrentLevel = 50;
            nCount = 0;
            ForceComplete = false;
        }
        /// <summary>
        /// The level should be the one the response was given at, since it is what gets stored as a
        /// reversal level.
        /// </summary>
        public Action AddResponse(bool bResponse, int nLevel )
        {
            CurrentLevel = nLevel;
			bStopable = false;
            // The response is not stored, but CurrentLevel has already been overwritten.
            if (ForceComplete)
                return Action.Complete;
            responses.Add(bResponse);
            LastResponse = bResponse;
            Action ret;
            if (bResponse)
                ret = TrueResponse();
            else
                ret = FalseResponse();

            if (stepType == StepType.Primary)
            {
                if (Reversals >= PrimaryReversals)
                {
                    // A None result stays None, even though the phase still switches below.
                    if (ret == Action.PositiveReturn)
                        ret = Action.PStepSizeChange;
                    else if (ret == Action.NegativeReturn)
                        ret = Action.NStepSizeChange;

                    stepType = StepType.Secondary;
                    // Resetting here means the secondary stop rule and standard error see only
                    // reversals made after the switch.
                    Reversals = 0;
                    ReversalLevels.Clear();
                }
            }
            else if (stepType == StepType.Secondary)
            {
                GetStandardError(); //updates the standard error every time.
                if (CheckStopRule())
                    ret = Action.Complete;
            }
            return ret;
        }
        public void Clear()
        {
            // Unlike the constructor, this resets standardError to 5.00; Method, Mode and the
            // tuning fields are left as they are.
            standardError = 5.00;
            responses = new ArrayList();
            ReversalLevels.Clear();
            Reversals = 0;
            stepType = StepType.Primary;
            Direction = 0;
            CurrentLevel = 50;
            nCount = 0;
            ForceComplete = false;
        }
        /// <summary>
        /// Any value other than 1, 2 or 3 leaves the method unchanged.
        /// </summary>
        public void SetMethod(int i)
        {
            if (i == 1)
                method = ARMethod.Fifty;
            else if (i == 2)
                method = ARMethod.Seventy;
            else if (i == 3)
                method = ARMethod.Thirty;
        }
        private Action TrueResponse()
        {
            bStopable = true;
            // Fifty and Thirty move the level after a single true answer.
            if (method == ARMethod.Fifty || method == ARMethod.Thirty)
            {
                if (Direction == 1)
                {
                    //the standard deviation and standard error are recalculated
                    GetStandardError();
                    Reversals++;
                    //the level is added to the list of reversal levels
                    ReversalLevels.Add(CurrentLevel);
                }
                Direction = 2;
                nCount = 0;
                return Action.PositiveReturn;
            }
            else //Presentation level of 70%.
            {
                nCount++;
                // For Seventy, true, true returns PositiveReturn on the second call; true, false
                // returns None and then NegativeReturn, with nCount reset.
                if (nCount == 2)
                {
                    if (Direction == 1)
                    {
                        Reversals++;
                        ReversalLevels.Add(CurrentLevel);
                    }
                    Direction = 2;
                    nCount = 0;
                    return Action.PositiveReturn;
                }
            }
            return Action.None;
        }
        private Action FalseResponse()
        {
            if (method == ARMethod.Fifty || method == ARMethod.Seventy)
            {
                if (Direction == 2)
                {
                    Reversals++;
                    ReversalLevels.Add(CurrentLevel);
                }
                Direction = 1;
                nCount = 0;
                return Action.NegativeReturn;
            }
            else
            {
                // For Thirty, two false answers in a row are needed before NegativeReturn.
                nCount++;
                if (nCount == 2)
                {
                    if (Direction == 2)
                    {
                        Reversals++;
                        ReversalLevels.Add(CurrentLevel);
                    }
                    Direction = 1;
                    nCount = 0;
                    return Action.NegativeReturn;
                }
            }
            return Action.None;
        }
        private void GetStandardError()
        {
            // With three or fewer levels the value 5.00 is used, so Mode 0 cannot stop while
            // StdErrVal is below 5.
            if (ReversalLevels.Count <= 3)
            {
                standardError = 5.00;
                return;
            }

            double sumSquares = 0;
            double sum = 0;
            int n = ReversalLevels.Count;

            foreach (int i in ReversalLevels)
            {
                sumSquares += (i * i);
                sum += i;
            }
            // This is the sample standard deviation. For levels 40, 50, 40, 50: n=4, sum=180,
            // sumSquares=8200, (32800-32400)/12≈33.33, stDev≈5.77 and sError≈2.89.
            double stDev = Math.Sqrt(((n * sumSquares) - (sum * sum)) / (n * (n - 1)));
            double sError = stDev / Math.Sqrt(n);
            standardDev = stDev;
            standardError = sError;
        }

        private bool CheckStopRule() //stoptest 
        {
            if (bStopable == false)
                return false;
            // Mode 0 stops on standard error, 1 on the reversal count, 2 on whichever comes first;
            // any other Mode never stops.
            if (Mode == 0) //std stop
            {
                if (standardError <= StdErrVal)
                    return true;
            }
            else if (Mode == 1) //flicker response stop
            {
                if (Reversals >= NumOfReversals)
                    return true;
            }
            else if (Mode == 2) //both stop
            {
                if (standardError <= StdErrVal)
                    return true;
                if (Reversals >= NumOfReversals)
                    return true;
            }
            return false;
        }

    }
    public enum ARMethod
    {
        Fifty,
        Seventy,
        Thirty
    }
    public enum Action
    {
        None,
        PositiveReturn, 
        NegativeReturn,
        PStepSizeChange,
        NStepSizeChange,
        Complete
    }
    public enum StepType
    {
        Primary,
        Secondary
    }
}
