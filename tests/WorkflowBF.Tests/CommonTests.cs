/*
 * Covers two shared helpers. The engine collections find and remove items by any object that
 * carries the same id. PublicationStatusUtils gives status text from resources for the current UI
 * culture.
 */
using System;
using System.Data;
using System.Globalization;
using System.Threading;
using Kingdee.ERP.HRMS.Base.Workflow;
using Xunit;
using static WorkflowBF.Tests.TestDb;

namespace WorkflowBF.Tests
{
	public class CommonTests
	{
		[Fact]
		public void EngineCollectionFindsAndRemovesAnItemByAFreshObjectWithTheSameId()
		{
			Guid first = Guid.NewGuid(), second = Guid.NewGuid();
			ActivityCollection activities = new ActivityCollection();
			activities.Add(NewActivity(first, "first"));
			activities.Add(NewActivity(second, "second"));

			// Each argument is a separate object from the stored one, and only the id matches. A
			// different id with the stored name is not found.
			Assert.True(activities.Contains(NewActivity(second, "another object")));
			Assert.Equal(1, activities.IndexOf(NewActivity(second, "")));
			Assert.False(activities.Contains(NewActivity(Guid.NewGuid(), "second")));

			activities.Remove(NewActivity(first, ""));
			Assert.Equal(1, activities.Count);
			Assert.Equal("second", activities[0].Name);
		}

		[Fact]
		public void ResourceTextFollowsTheCurrentCulture()
		{
			CultureInfo saved = Thread.CurrentThread.CurrentUICulture;
			// The UI culture is restored in finally, so later tests on this thread are not left in
			// another language.
			try
			{
				Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
				Assert.Equal("已发布", PublicationStatusUtils.ToString((int)PublicationStatus.Released));
				Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
				// the stored status 2 is Released
				Assert.Equal("Released", PublicationStatusUtils.ToString(2));
			}
			finally
			{
				Thread.CurrentThread.CurrentUICulture = saved;
			}
		}
	}
}
