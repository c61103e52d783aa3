using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VALLEVEX.Controls;
using Xunit;

namespace VALLEVEX.Tests.Controls
{
    /// <summary>Rule: the field codes of a summary template, as its RTF holds them, are replaced by the study's values.</summary>
    public class SummaryTemplateTests
    {
        [Fact]
        public void DefaultTemplateFieldsTakeTheStudysValues()
        {
            // The default template the program holds, under the name DefaultReportTemplateManager
            // builds with the stand-in string table.
            string rtf = new StreamReader(typeof(CodeConvertor).Assembly.GetManifestResourceStream("652466205832662658806620rtf")).ReadToEnd();
            var values = new Dictionary<TemplatedReportItemsDecoding.CodePairsGroup, List<CodedPair>>
            {
                { TemplatedReportItemsDecoding.CodePairsGroup.Patient, Enum.GetValues(typeof(ReportItem)).Cast<ReportItem>()
                    .Select(item => new CodedPair(item.GetDescription(), item == ReportItem.FullName ? "Ann Smith" : "7")).ToList() }
            };

            string filled = new CodeConvertor().ConvertCodesToValues(rtf, values);

            Assert.Contains("Patient: Ann Smith, ID 7,", filled);
            Assert.DoesNotContain("ALT", filled);
        }
    }
}
