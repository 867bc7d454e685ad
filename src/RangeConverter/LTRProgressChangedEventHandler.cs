using System;

namespace RangeConverter
{
/// <summary>
/// Event Handler to update GUI with progress complete.
/// </summary>
/// <param name="sender">The object generating the event</param>
/// <param name="e">EventArgs</param>
/// <param name="count">Current line number</param>
/// <param name="errors">Error count</param>
public delegate void LTRProgressChangedEventHandler(object sender, EventArgs e, int count, int errors);
}
