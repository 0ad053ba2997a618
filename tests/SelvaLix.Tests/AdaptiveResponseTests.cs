/*
 * Unit tests for the adaptive track AR. Each test sets the method and stop rule through property
 * initialisers, feeds (answer, level) pairs through Run, and checks the Action each AddResponse
 * returns, the reversal count and the spread statistics. Together they pin down how Fifty, Seventy
 * and Thirty react to answers, which Mode values end the track, and that ForceComplete and Clear
 * change the track but keep its settings.
 */
using AdaptiveResponse;
using Xunit;
using ARAction = AdaptiveResponse.Action;

namespace SelvaLix.Tests
{
    public class AdaptiveResponseTests
    {
        /// <summary>
        /// Takes answers as pairs, a bool answer followed by an int level, so {true, 40, false, 30}
        /// makes two AddResponse calls; the integer division drops an odd trailing item.
        /// </summary>
        static ARAction[] Run(AR ar, params object[] answers)
        {
            var got = new ARAction[answers.Length / 2];
            for (int i = 0; i < got.Length; i++)
                got[i] = ar.AddResponse((bool)answers[2 * i], (int)answers[2 * i + 1]);
            return got;
        }

        [Fact]
        public void FiftyMovesOnEveryAnswerAndStopsOnReversals()
        {
            var ar = new AR { PrimaryReversals = 2, Mode = 1, NumOfReversals = 3 };
            var got = Run(ar, true, 40, true, 30, false, 20, true, 30, false, 20, true, 25, false, 20, true, 25);
            Assert.Equal(new[] { ARAction.PositiveReturn, ARAction.PositiveReturn, ARAction.NegativeReturn,
                ARAction.PStepSizeChange, ARAction.NegativeReturn, ARAction.PositiveReturn,
                ARAction.NegativeReturn, ARAction.Complete }, got);
            Assert.Equal(4, ar.Reversals);
            // 2.887 is the sample standard deviation of four levels 5 apart, such as 20, 25, 20,
            // 25: each is 2.5 from the mean 22.5, so 4 × 6.25 = 25 and 25 / 3 gives 8.333, whose
            // root is 2.887. Dividing by the square root of 4 gives 1.443.
            Assert.Equal(2.887, ar.standardDev, 3);
            Assert.Equal(1.443, ar.standardError, 3);
        }

        [Fact]
        public void SeventyNeedsTwoTrueAnswersAndCompleteReplacesNone()
        {
            // Under Seventy a lone true answer gives None, and a second true answer in a row
            // moves. A false answer moves at once, and on the last answer Complete takes the place
            // of None.
            var ar = new AR { Method = ARMethod.Seventy, PrimaryReversals = 1, Mode = 1, NumOfReversals = 2 };
            var got = Run(ar, true, 40, true, 40, false, 30, true, 40, false, 40, true, 40, true, 40, false, 30, true, 40);
            Assert.Equal(new[] { ARAction.None, ARAction.PositiveReturn, ARAction.NStepSizeChange, ARAction.None,
                ARAction.NegativeReturn, ARAction.None, ARAction.PositiveReturn, ARAction.NegativeReturn,
                ARAction.Complete }, got);
        }

        [Fact]
        public void ThirtyNeedsTwoFalseAnswers()
        {
            // Thirty is the mirror image: two false answers in a row are needed to move, and one
            // true answer moves at once.
            var ar = new AR { Method = ARMethod.Thirty, PrimaryReversals = 1, Mode = 1, NumOfReversals = 2 };
            var got = Run(ar, false, 40, false, 50, true, 60, false, 50, false, 50, true, 60);
            Assert.Equal(new[] { ARAction.None, ARAction.NegativeReturn, ARAction.PStepSizeChange, ARAction.None,
                ARAction.NegativeReturn, ARAction.Complete }, got);
        }

        [Fact]
        public void StandardErrorIsHeldUntilFourReversalLevelsThenSampleError()
        {
            var ar = new AR { Mode = 5, PrimaryReversals = 1 };
            // the switching reversal is discarded; 40,30,40 stored afterwards
            Run(ar, true, 40, false, 30, true, 40, false, 30, true, 40);
            // Only three levels are stored so far, so the standard error still shows the held
            // value 5.0.
            Assert.Equal(5.0, ar.standardError);
            Run(ar, false, 30);
            // With 40, 30, 40, 30 the mean is 35 and the squares sum to 100; 100 / 3 gives the
            // root 5.774, and 5.774 / 2 gives 2.887.
            Assert.Equal(5.774, ar.standardDev, 3);
            Assert.Equal(2.887, ar.standardError, 3);
        }

        [Fact]
        public void StopModes()
        {
            // Mode 0: standard error at or below StdErrVal, only after a true answer
            var se = new AR { PrimaryReversals = 1, Mode = 0, StdErrVal = 1.8 };
            var got = Run(se, true, 40, false, 30, true, 35, false, 30, true, 35, false, 30, true, 35);
            Assert.Equal(new[] { ARAction.PositiveReturn, ARAction.NStepSizeChange, ARAction.PositiveReturn,
                ARAction.NegativeReturn, ARAction.PositiveReturn, ARAction.NegativeReturn, ARAction.Complete }, got);
            Assert.Equal(1.225, se.standardError, 3);

            // Mode 2: either rule; here the reversal count comes first
            var both = new AR { PrimaryReversals = 1, Mode = 2, StdErrVal = 0.1, NumOfReversals = 2 };
            got = Run(both, true, 40, false, 30, true, 40, false, 20, true, 40);
            Assert.Equal(ARAction.Complete, got[4]);
            // Mode 2 with the standard error first
            var both2 = new AR { PrimaryReversals = 1, Mode = 2, StdErrVal = 1.8, NumOfReversals = 99 };
            got = Run(both2, true, 40, false, 30, true, 35, false, 30, true, 35, false, 30, true, 35);
            Assert.Equal(ARAction.Complete, got[6]);

            // any other mode never stops
            var never = new AR { PrimaryReversals = 1, Mode = 5, NumOfReversals = 1, StdErrVal = 100 };
            // Mode 5 is outside 0 to 2, so 40 alternating answers never end the track, even with
            // one reversal required and a standard-error limit of 100.
            for (int i = 0; i < 40; i++)
                Assert.NotEqual(ARAction.Complete, never.AddResponse(i % 2 == 0, 30 + 10 * (i % 2)));
        }

        [Fact]
        public void ForceCompleteRecordsNoAnswer()
        {
            var ar = new AR();
            ar.AddResponse(true, 30);
            // Once ForceComplete is set, the next call returns Complete without storing its
            // answer, so the single stored response and LastResponse true both come from the first
            // call.
            ar.ForceComplete = true;
            Assert.Equal(ARAction.Complete, ar.AddResponse(false, 10));
            Assert.Single(ar.Responses);
            Assert.True(ar.LastResponse);
        }

        [Fact]
        public void ClearStartsANewTrackAndKeepsSettings()
        {
            var ar = new AR { PrimaryReversals = 2, Mode = 1, NumOfReversals = 3, Method = ARMethod.Seventy };
            ar.Method = ARMethod.Fifty;
            Run(ar, true, 40, true, 30, false, 20, true, 30, false, 20);
            // After Clear, old still counts five while Responses is empty, so Clear does not empty
            // the list that old refers to.
            var old = ar.Responses;
            ar.ForceComplete = true;
            ar.Clear();
            Assert.Equal(5, old.Count);
            Assert.Empty(ar.Responses);
            Assert.Equal(0, ar.Reversals);
            Assert.Equal(5.0, ar.standardError);
            Assert.False(ar.ForceComplete);
            Assert.Equal(1, ar.Mode);
            // the primary phase again: the step size change happens a second time
            var got = Run(ar, true, 40, true, 30, false, 20, true, 30);
            Assert.Equal(ARAction.PStepSizeChange, got[3]);
        }

        [Fact]
        public void SetMethodMapsOneToThreeAndIgnoresOthers()
        {
            var ar = new AR();
            // 1, 2 and 3 select Fifty, Seventy and Thirty; 7 leaves the method as it was.
            ar.SetMethod(2);
            Assert.Equal(ARMethod.Seventy, ar.Method);
            ar.SetMethod(3);
            Assert.Equal(ARMethod.Thirty, ar.Method);
            ar.SetMethod(7);
            Assert.Equal(ARMethod.Thirty, ar.Method);
            ar.SetMethod(1);
            Assert.Equal(ARMethod.Fifty, ar.Method);
        }
    }
}
