/*
 * The test reaches ADAccount's internal type descriptor through reflection and takes its criteria
 * adjustment for PasswordExpired. It then checks that normalizing a PasswordExpired "eq true"
 * criterion throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Reflection;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.PowerShellModule.Directory;
using Xunit;

namespace Security.Tests.PowerShellModule
{
    /// <summary>
    /// Search criteria on the PowerShell module's account properties.
    /// </summary>
    public class ADAccountSearchTests
    {
        [Fact]
        public void PasswordExpiredCriterion_IsRefusedRatherThanSearchedAsCanExpire()
        {
            Type descriptorType = typeof(ADAccount).Assembly.GetType("Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors.ADEntityTypeDescriptor", true)!;
            object descriptor = descriptorType.GetMethod("GetTypeDescriptor")!.Invoke(null, new object[] { typeof(ADAccount) })!;
            object adjustment = ((IDictionary)descriptorType.GetProperty("CriteriaItemAdjustments")!.GetValue(descriptor)!)["PasswordExpired"]!;
            var item = new SimpleCriteriaItem { Property = "PasswordExpired", Operator = "eq", Values = { true } };

            // MethodInfo.Invoke wraps any exception thrown inside Normalize in a
            // TargetInvocationException, so the real error is read from InnerException.
            var error = Assert.Throws<TargetInvocationException>(() => adjustment.GetType().GetMethod("Normalize")!.Invoke(adjustment, new object[] { item }));

            Assert.IsType<NotSupportedException>(error.InnerException);
        }
    }
}
