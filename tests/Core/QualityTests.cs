/*
 * Checks how a checked task is scored and graded, how nested quality elements are flattened, and
 * how each strategy from QualityStrategyFactory turns error counts or a measured error into a pass
 * and a score. Each strategy test builds a QualityItem and lets the factory pick the strategy by
 * its QualityType. It then sets the reference item and the counts before calling CanPass and
 * GetQualityResult.
 */
using System.Linq;
using Valralia.ADF.GIS.CheckerCore;
using Valralia.ADF.GIS.CheckerCore.QualityNew;
using Valralia.ADF.GIS.CheckerCore.Utility;
using Xunit;

namespace Valralia.Tests.Core
{
    /// <summary>The score of a checked task and the quality strategies chosen per evaluation unit.</summary>
    public class QualityTests
    {
        [Fact]
        public void CheckedTaskScoresByItsErrorLevelsAndPasses()
        {
            CheckTask task = RunCheckTests.CheckedTask(out _);
            CheckScheme scheme = task.Scheme;
            scheme.ErrorLevelsInfo = new ErrorLevels();
            scheme.ErrorLevelsInfo.ErrorLevelsList.Add(new ErrorLevelInfo { Name = "三级错误", SubScore = 3 });
            EvaluateReportOperation op = new EvaluateReportOperation(scheme, null, null);
            // The task holds two errors, and 100 less 3 for each gives 94.
            Assert.Equal(94, op.ComputeScoreEx());
            // 94 is above the threshold of 80 passed in, so the level is 合格.
            Assert.Equal("合格", op.ComputeLevel(94.0, 80));

            scheme.CheckItems[0].QualityName = "一级错误";
            scheme.ErrorLevelsInfo.ErrorLevelsList.Add(new ErrorLevelInfo { Name = "一级错误", IsDefaultQualified = true });
            // An error under a level marked IsDefaultQualified makes the score -1, which grades as
            // 不合格.
            Assert.Equal(-1, op.ComputeScoreEx());
            Assert.Equal("不合格", op.ComputeLevel(-1));
        }

        [Fact]
        public void QualityModelListsTheUnitsOfNestedElementsInOrder()
        {
            QualityElement top = new QualityElement(), sub = new QualityElement();
            sub.ChildItems.Add(new QualityItem { Name = "拓扑" });
            top.ChildItems.Add(new QualityItem { Name = "属性" });
            top.ChildItems.Add(sub);
            top.ChildItems.Add(new QualityItem { Name = "几何" });
            QualityModel model = new QualityModel();
            model.QualityElements.Add(top);
            // Items come out depth-first in child order, so the nested element's 拓扑 sits between
            // its two siblings.
            Assert.Equal(new[] { "属性", "拓扑", "几何" }, model.GetQualityItems().Select(i => i.Name).ToArray());
        }

        [Theory]
        [InlineData(enumErrorType.ErrorType0, 98)]
        [InlineData(enumErrorType.ErrorType1, 80)]
        [InlineData(enumErrorType.ErrorType3, 50)]
        public void ComputeScoreWeighsEachErrorByItsType(enumErrorType type, int expected)
        {
            CheckTask task = RunCheckTests.CheckedTask(out _);
            task.Scheme.CheckItems[0].ErrorType = type;
            // With the task's two errors, the scores 98, 80 and 50 match deductions of 1, 10 and
            // 25 per error.
            Assert.Equal(expected, new EvaluateReportOperation(task.Scheme, null, null).ComputeScore());
        }

        [Theory]
        // unified rate: 1 error in 100 against 0.04 gives 60 + 40/0.04 * 0.03
        [InlineData(enumQualityType.QualityUnified, true, true, 0.04, 0, 0, 0, 100, 0, 0, 1, true, 90.0)]
        [InlineData(enumQualityType.QualityUnified, true, true, 0.04, 0, 0, 0, 100, 2, 2, 1, false, 0.0)]
        // single rates: the lowest of the per-level scores, here the normal one 60 + 40/0.05 * 0.03
        [InlineData(enumQualityType.QualitySingle, true, true, 0, 0, 0.02, 0.05, 100, 0, 0, 2, true, 84.0)]
        // not scoreable: any error fails
        [InlineData(enumQualityType.QualitySingle, true, false, 0, 0, 0, 0, 100, 0, 0, 1, false, 0.0)]
        // not taking part: always 100
        [InlineData(enumQualityType.QualityNoParticipate, true, true, 0, 0, 0, 0, 100, 3, 3, 3, true, 100.0)]
        public void StrategyOfTheUnitJudgesTheErrorRates(enumQualityType type, bool withScore, bool scoreable, double allR0,
            double vipR0, double impR0, double normalR0, int total, int vip, int imp, int normal, bool pass, double score)
        {
            // Row 1: a rate of 1/100 = 0.01 leaves a margin of 0.03 under 0.04, hence 90. Row 2: 5
            // errors in 100 is a rate of 0.05, above 0.04, so it fails with 0. Row 3: with no VIP
            // or important errors, the normal rate of 2/100 against 0.05 decides the score.
            QualityItem unit = new QualityItem { QualityType = type, IsWithScore = withScore, Scoreable = scoreable, AllR0 = allR0, VIPR0 = vipR0, ImportantR0 = impR0, NormalR0 = normalR0 };
            IQualityStrategy strategy = new QualityStrategyFactory().GetQualityStategyByType(unit);
            strategy.ReferenceItem = unit;
            strategy.TotalCount = total;
            strategy.VipErrorCount = vip;
            strategy.ImportantErrorCount = imp;
            strategy.NormalErrorCount = normal;
            Assert.Equal(pass, strategy.CanPass());
            Assert.Equal(score, strategy.GetQualityResult().Score, 4);
        }

        [Theory]
        [InlineData(0.4, 71.4286)]
        [InlineData(0.1, 100.0)]
        [InlineData(0.5, 0.0)]
        public void ErrorInStrategyScoresTheMeasuredErrorAgainstItsTolerance(double errorIn, double score)
        {
            // The tolerance is 0.5. Measured errors of 0.4, 0.1 and 0.5 score 71.4286, 100 and 0.
            QualityItem unit = new QualityItem { QualityType = enumQualityType.QualityErrorIn, ErrorIn0 = 0.5 };
            IQualityStrategy strategy = new QualityStrategyFactory().GetQualityStategyByType(unit);
            strategy.ReferenceItem = unit;
            strategy.ErrorIn0 = errorIn;
            // Every row passes, even the one whose error equals the tolerance and scores 0.
            Assert.True(strategy.CanPass());
            Assert.Equal(score, strategy.GetQualityResult().Score, 3);
        }
    }
}
