/*
 * Checks the grade and date helpers of Task.FUNC and WEB.FUNC with fixed values.
 */
using System;
using Xunit;

public class FuncTests
{
	[Fact]
	public void SetLAYFillsTheSixGrades()
	{
		var func = new Task.FUNC();
		func.SetLAY();
		Assert.Equal("秀才", func.LAY[1]);
		Assert.Equal("状元", func.LAY[6]);
		Assert.Null(func.LAY[7]);
	}

	[Fact]
	public void ViptypeNamesAGradeAndLeavesOthersEmpty()
	{
		Assert.Equal("(进士)", Task.FUNC.viptype(3));
		Assert.Equal("", Task.FUNC.viptype(0));
	}

	[Fact]
	public void SurplusDateTimeGivesDaysAndHoursLeftOrADash()
	{
		var func = new Task.FUNC();
		// From 10:00 to 15:00 two days later is 2 days 5 hours; a start after the end gives a
		// dash.
		Assert.Equal("2天5小时", func.SurplusDateTime("2026-01-01 10:00", "2026-01-03 15:00"));
		Assert.Equal("-", func.SurplusDateTime("2026-01-03 15:00", "2026-01-01 10:00"));
	}

	[Fact]
	public void DateDiffIsTheSameWhicheverDateComesFirst()
	{
		var web = new WEB.FUNC();
		var a = new DateTime(2026, 3, 1, 8, 0, 0);
		var b = new DateTime(2026, 3, 4, 20, 30, 0);
		Assert.Equal("3天12小时", web.DateDiff(a, b));
		// 3 days 12 hours 30 minutes drops the minutes, and swapping the dates gives the same
		// text.
		Assert.Equal("3天12小时", web.DateDiff(b, a));
	}
}
