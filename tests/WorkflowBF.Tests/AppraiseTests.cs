/*
 * Checks the appraisal data layer against the test database. Rows are inserted directly with
 * DbUtils and read back through Evaluation, MainDataFactory, DetailDataFactory and ScoreFactory.
 * Each test makes its own ids with Guid.NewGuid, so its queries do not pick up rows stored by
 * other tests.
 */
using System;
using System.Data;
using Kingdee.ERP.HRMS.Appraise;
using Kingdee.ERP.HRMS.Base.Workflow;
using Kingdee.ERP.HRMS.BusinessFacade.EvateSystem;
using Kingdee.ERP.HRMS.Data;
using Xunit;
using static WorkflowBF.Tests.TestDb;

namespace WorkflowBF.Tests
{
	public class AppraiseTests
	{
		/// <summary>
		/// Inserts a bare evaluation row bound to the given process instance and loads it back.
		/// Tests thus get an Evaluation whose ID exists in BM_Evaluation.
		/// </summary>
		private static Evaluation NewEvaluation(Guid procInstId)
		{
			Guid id = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO BM_Evaluation (ID, ProcInstID) VALUES (?, ?)",
				DbUtils.MakeGuidInParam("ID", id), DbUtils.MakeGuidInParam("ProcInstID", procInstId));
			return Evaluation.GetEvaluation(id);
		}

		/// <summary>
		/// Inserts a target row holding only an ID, for detail rows to refer to as their Target.
		/// </summary>
		private static Guid NewTarget()
		{
			Guid id = Guid.NewGuid();
			DbUtils.RunCommand("INSERT INTO BM_Target (ID) VALUES (?)", DbUtils.MakeGuidInParam("ID", id));
			return id;
		}

		[Fact]
		public void AP1_AStepsResultIsStoredUpdatedAndReadBackInFollowOrder()
		{
			Guid procInst = Guid.NewGuid(), actor = Guid.NewGuid();
			Evaluation evaluation = NewEvaluation(procInst);
			Activity second = NewActivity(Guid.NewGuid(), "appraisal step"), first = NewActivity(Guid.NewGuid(), "appraisal step");
			MainDataFactory factory = MainDataFactory.Instance;

			// The step with Follow 2 is stored before the one with Follow 1. The list check
			// further down therefore shows ordering by Follow, not by insertion.
			MainData step2 = factory.CreateMainData(evaluation.ID, second, actor, 87.5m, "good work", "keep on", 2, 1, 0);
			factory.CreateMainData(evaluation.ID, first, actor, 60m, "first", "", 1, 1, 1);
			Assert.Equal("good work", step2.Comment);
			Assert.Equal("keep on", step2.Feedback);
			Assert.Equal(2, step2.Follow);
			Assert.Equal(evaluation.ID, step2.Evaluation.ID);
			Assert.Equal(procInst, step2.Evaluation.GetProcessInstanceId());
			// TotalPoint is read straight from BM_Ev_Main to show that the score reaches the
			// table. Convert.ToDecimal accepts whatever numeric type the scalar comes back as.
			Assert.Equal(87.5m, Convert.ToDecimal(DbUtils.RunScalarCommand("SELECT TotalPoint FROM BM_Ev_Main WHERE ID = ?", DbUtils.MakeGuidInParam("ID", step2.Id))));

			// an update rewrites everything but Follow; SetStatus and SetFlag change one column each
			factory.UpdateMainData(step2.Id, evaluation.ID, second, actor, 91m, "better", "done", 3, 0);
			step2.SetFlag(1);
			// GetMainData(evaluation, 2) finds a step by its Follow within the evaluation. It must
			// return the same row that was created as step2.
			MainData read = factory.GetMainData(evaluation, 2);
			Assert.Equal(step2.Id, read.Id);
			Assert.Equal("better", read.Comment);
			Assert.Equal("done", read.Feedback);
			Assert.Equal(3, read.Status);
			Assert.Equal(1, read.Flag);
			read.SetStatus(4);
			// SetStatus on the read copy writes through to the table, as a fresh load by Id shows.
			Assert.Equal(4, factory.GetMainData(step2.Id).Status);

			MainDataCollection steps = factory.GetMainDataList(evaluation);
			Assert.Equal(2, steps.Count);
			Assert.Equal("first", steps[0].Comment);
			// A freshly loaded object is found at index 1, so the collection does not match items
			// by reference.
			Assert.Equal(1, steps.IndexOf(factory.GetMainData(step2.Id)));
			// No step has Follow 5 and no evaluation has a new random id, so both lookups give
			// null.
			Assert.Null(factory.GetMainData(evaluation, 5));
			Assert.Null(Evaluation.GetEvaluation(Guid.NewGuid()));
		}

		[Fact]
		public void AP2_PerTargetScoresOfAStepAreStoredReadBackAndCleared()
		{
			MainData step = MainDataFactory.Instance.CreateMainData(NewEvaluation(Guid.NewGuid()).ID, NewActivity(Guid.NewGuid(), "appraisal step"), Guid.NewGuid(), 0m, "", "", 1, 0, 0);
			Guid target1 = NewTarget(), target2 = NewTarget();

			DetailData detail = DetailDataFactory.Instance.CreateDetailData(step.Id, target1, 9.5m);
			DetailDataFactory.Instance.CreateDetailData(step.Id, target2, 7m);
			Assert.Equal(9.5m, detail.Point);
			Assert.Equal(target1, detail.Target.ID);
			Assert.Equal(step.Id, detail.MainData.Id);

			DetailDataCollection details = step.DetailDatas;
			Assert.Equal(2, details.Count);
			Assert.True(details.Contains(DetailDataFactory.Instance.GetDetailData(detail.Id)));
			// 9.5 + 7 = 16.5. The sum is checked because the order of the two details is not
			// asserted.
			Assert.Equal(16.5m, details[0].Point + details[1].Point);

			// ClearDetalData removes every detail row of the step. The step's list comes back
			// empty, and a lookup of the removed row by Id returns null.
			DetailDataFactory.Instance.ClearDetalData(step.Id);
			Assert.Equal(0, step.DetailDatas.Count);
			Assert.Null(DetailDataFactory.Instance.GetDetailData(detail.Id));
		}

		[Fact]
		public void AP3_AUnitsGradeScaleIsReadInFollowOrder()
		{
			Guid unit = Guid.NewGuid();
			// Levels are inserted in reverse of their Follow values, so reading Excellent first
			// shows the list is ordered by Follow.
			foreach (object[] level in new[] { new object[] { "Good", 80, 2 }, new object[] { "Excellent", 90, 1 } })
				DbUtils.RunCommand("INSERT INTO BM_Ev_ScoreSet (ID, UnitID, LevelText, LevelValue, Follow) VALUES (?, ?, ?, ?, ?)",
					DbUtils.MakeGuidInParam("ID", Guid.NewGuid()), DbUtils.MakeGuidInParam("UnitID", unit),
					DbUtils.MakeNVarCharInParam("LevelText", (string)level[0], 100), DbUtils.MakeInt32InParam("LevelValue", (int)level[1]),
					DbUtils.MakeInt32InParam("Follow", (int)level[2]));

			ScoreCollection scale = ScoreFactory.Instance.GetScoreList(unit);
			Assert.Equal(2, scale.Count);
			Assert.Equal("Excellent", scale[0].LevelText);
			Assert.Equal(90, scale[0].LevelValue);
			Assert.Equal("Good", scale[1].LevelText);
			Assert.Equal(unit, scale[1].UnitId);
			// A unit with no levels yields an empty collection rather than null.
			Assert.Equal(0, ScoreFactory.Instance.GetScoreList(Guid.NewGuid()).Count);
		}
	}
}
