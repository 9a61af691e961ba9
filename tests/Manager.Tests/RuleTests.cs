/*
 * Tests of pure conversion rules that need no database: phone normalisation for the CRM, request
 * status names, and bit flags for document scans and client steps.
 */
using Manager.Model;
using Manager.Model.SqlTables;
using Manager.VewModel;
using Xunit;

namespace Manager.Tests
{
    public class RuleTests
    {
        [Fact]
        public void CrmPhoneKeepsTheLastTenDigitsOrADash()
        {
            // The digits 79001234567 are eleven long, so the leading 7 is dropped. A shorter digit
            // run such as 12345 stays whole, and input with no digits becomes a dash.
            Assert.Equal("9001234567", "+7 (900) 123-45-67".ToCRMPhone());
            Assert.Equal("12345", "12-345".ToCRMPhone());
            Assert.Equal("-", "нет".ToCRMPhone());
        }

        [Fact]
        public void RequestStatusNames()
        {
            Assert.Equal("Новая заявка", 0.ToStringStatus());
            Assert.Equal("В работе", 1.ToStringStatus());
            Assert.Equal("В архиве", 2.ToStringStatus());
        }

        [Fact]
        public void ScansAndStepsAreReadByTheirNumber()
        {
            // 0b101 sets bits 0 and 2, so scans 0 and 2 read as present and scan 1 as absent.
            var requisites = new ClientQuaratraRequisites { Scans = 0b101 };
            Assert.True(requisites.GetStatusDoc(0));
            Assert.False(requisites.GetStatusDoc(1));
            Assert.True(requisites.GetStatusDoc(2));

            // 1 << 10 is 1024, with only bit 10 set.
            var steps = new ClientQuaratraSteps { Steps = 1 << 10 };
            Assert.True(steps.GetStep(10));
            Assert.False(steps.GetStep(0));
        }
    }
}
