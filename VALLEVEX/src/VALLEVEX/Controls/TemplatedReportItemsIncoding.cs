/*
 * Builds a lookup of report template items grouped by TemplatedReportItemsDecoding.CodePairsGroup
 * once, and hands it out through a lazily created single instance. The first read of Instance runs
 * the private constructor. That constructor creates an empty dictionary and then fills it group by
 * group through the four InitValues methods, in a fixed order. Each group gets its own list of
 * TemplatedReportItemViewModel objects, each built from two strings. Some of those strings are
 * literals and the rest are fetched through GetText by numeric id. After construction nothing in
 * this class changes the dictionary again, and callers only read it through ReportItemsList.
 */
#region Using directives

using System.Collections.Generic;
using System.Runtime.CompilerServices;

#endregion

namespace VALLEVEX.Controls
{
	/// <summary>
	/// TemplatedReportItemsIncoding class.
	/// </summary>
	public class TemplatedReportItemsIncoding
	{
		#region Private Members

		/// <summary>
		/// Pointer to class instance.
		/// </summary>
		private static TemplatedReportItemsIncoding instance = null;

		/// <summary>
		/// Fields list by position and CodePairsGroup.
		/// </summary>
		private Dictionary<TemplatedReportItemsDecoding.CodePairsGroup, List<TemplatedReportItemViewModel>> reportItemsList;

		#endregion

		#region Public Members

		/// <summary>
		/// Fields list by position and CodePairsGroup.
		/// </summary>
		public Dictionary<TemplatedReportItemsDecoding.CodePairsGroup, List<TemplatedReportItemViewModel>> ReportItemsList
		{
			// The getter hands out the dictionary itself, not a copy. Any key or list a caller
			// adds, removes or edits is therefore seen by every later user of Instance.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// When reached through Instance this is not null, because the constructor assigns
				// a new dictionary before filling any group.
				return this.reportItemsList;
			}

			// The setter is private and only InitVariables assigns it, so from outside the class
			// the dictionary reference stays fixed after construction.
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				this.reportItemsList = value;
			}
		}

		#endregion

		#region Singleton

		/// <summary>
		/// Return reference to an instance of TemplatedReportItemsIncoding.
		/// </summary>
		public static TemplatedReportItemsIncoding Instance
		{
			// Creates the object on a read that finds the field null, and returns the stored
			// object on every read after the field is set.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// A null field means no instance has been made yet; this is the only place the
				// field is tested.
				if (TemplatedReportItemsIncoding.instance == null)
				{
					// Construction runs InitVariables and every GetText lookup it contains. If any
					// of them throws, the assignment never happens, the field stays null, and the
					// next read of Instance tries the whole build again.
					TemplatedReportItemsIncoding.instance = new TemplatedReportItemsIncoding();
				}

				// Every caller receives the same reference, so anything changed through
				// ReportItemsList is shared across the whole program.
				return TemplatedReportItemsIncoding.instance;
			}
		}

		/// <summary>
		/// The constructor is private, so Instance is the only way to obtain an object of this
		/// class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private TemplatedReportItemsIncoding()
		{
			// Every group list is filled here, before the constructor returns, so the object that
			// Instance stores already holds all groups.
			this.InitVariables();
		}

		/// <summary>
		/// Initiate values in ReportItemsList.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitVariables()
		{
			// The dictionary must exist before the InitValues calls, because each of them ends by
			// adding its finished list into ReportItemsList.
			this.ReportItemsList = new Dictionary<TemplatedReportItemsDecoding.CodePairsGroup, List<TemplatedReportItemViewModel>>();

			// Each group key is added exactly once across these four calls. Dictionary.Add throws
			// ArgumentException on a repeated key, so adding one group from two methods, or
			// calling one method twice on the same dictionary, would abort construction.
			this.InitValuesPatient();
			this.InitValuesStudy();
			this.InitValuesAnalysisGeneral();
			this.InitValuesAnalysisHRVQT();
		}

		#endregion

		#region Init values

		/// <summary>
		/// Initiate values of patients.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitValuesPatient()
		{
			// A fresh list for this group. Once it is added to the dictionary, the dictionary
			// holds this same list object, so it must not be reused for another group.
			List<TemplatedReportItemViewModel> tempReportItemsList = new List<TemplatedReportItemViewModel>();

			// Icon paths are pack URIs into the VALLEVEX assembly, so each image has to be built into
			// that assembly as a resource at exactly this path.
			tempReportItemsList.Add(new TemplatedReportItemViewModel("(Patient#)", "/VALLEVEX;component/Images/ReportTemplatePatientProperties/PatientNumber.png"));
			tempReportItemsList.Add(new TemplatedReportItemViewModel("(Patient Name)", "/VALLEVEX;component/Images/ReportTemplatePatientProperties/PatientName.png"));
			tempReportItemsList.Add(new TemplatedReportItemViewModel("(Sex)", "/VALLEVEX;component/Images/ReportTemplatePatientProperties/PatientSex.png"));
			tempReportItemsList.Add(new TemplatedReportItemViewModel("(Height)", "/VALLEVEX;component/Images/ReportTemplatePatientProperties/PatientHeight.png"));
			tempReportItemsList.Add(new TemplatedReportItemViewModel("(Weight)", "/VALLEVEX;component/Images/ReportTemplatePatientProperties/PatientWeight.png"));
			tempReportItemsList.Add(new TemplatedReportItemViewModel("(Age)", "/VALLEVEX;component/Images/ReportTemplatePatientProperties/PatientAge.png"));
			tempReportItemsList.Add(new TemplatedReportItemViewModel("(BSA)", "/VALLEVEX;component/Images/ReportTemplatePatientProperties/BSA.png"));
			// These entries pass two strings from GetText in the same argument positions as the
			// literal entries above. The numbers are ids handed to the string table lookup, and
			// they are resolved while the constructor runs, not when an item is displayed.
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(18246), GetText(22376)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(18254), GetText(22400)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(29284), GetText(22436)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(29310), GetText(22478)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(29336), GetText(22520)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(29378), GetText(22578)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(29418), GetText(22634)));

			// Patient ends with fourteen items, seven literal and seven looked up. A List keeps
			// insertion order, so a caller enumerating it sees them in exactly the order added
			// above.
			this.ReportItemsList.Add(TemplatedReportItemsDecoding.CodePairsGroup.Patient, tempReportItemsList);
		}

		/// <summary>
		/// Initiate values of studies.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitValuesStudy()
		{
			// Same layout as the patient group: literal entries first, looked-up entries after.
			List<TemplatedReportItemViewModel> tempReportItemsList = new List<TemplatedReportItemViewModel>();

			tempReportItemsList.Add(new TemplatedReportItemViewModel("(Name of MD)", "/VALLEVEX;component/Images/ReportTemplateStudyProperties/EMSDoctor.png"));
			tempReportItemsList.Add(new TemplatedReportItemViewModel("(Study#)", "/VALLEVEX;component/Images/ReportTemplateStudyProperties/StudyID.png"));
			tempReportItemsList.Add(new TemplatedReportItemViewModel("(Animal Type)", "/VALLEVEX;component/Images/ReportTemplateStudyProperties/AnimalType.png"));
			tempReportItemsList.Add(new TemplatedReportItemViewModel("(Date of Birth)", "/VALLEVEX;component/Images/ReportTemplateStudyProperties/DateofBirth.png"));
			tempReportItemsList.Add(new TemplatedReportItemViewModel("(Remarks)", "/VALLEVEX;component/Images/ReportTemplateStudyProperties/Remarks.png"));
			tempReportItemsList.Add(new TemplatedReportItemViewModel("(Date of Study)", "/VALLEVEX;component/Images/ReportTemplateStudyProperties/StudyDate.png"));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(29638), GetText(22966)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(29682), GetText(23022)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(29708), GetText(23060)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(29732), GetText(23096)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(29756), GetText(23132)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(29798), GetText(23186)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(29854), GetText(23254)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(29854), GetText(23254)));

			// Study holds fourteen items; the last two are built from the same pair of ids and are
			// two separate objects.
			this.ReportItemsList.Add(TemplatedReportItemsDecoding.CodePairsGroup.Study, tempReportItemsList);
		}

		/// <summary>
		/// Initiate values of analysis general, heart rate, RR, ventricular, supraventricular and ST.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitValuesAnalysisGeneral()
		{
			// Fills six groups in one method by reusing the tempReportItemsList variable. Each
			// time, the variable is pointed at a new list after the previous list has been handed
			// to the dictionary.
			List<TemplatedReportItemViewModel> tempReportItemsList = new List<TemplatedReportItemViewModel>();

			// The literal image paths of each group come from that group's own folder under
			// Images. Here that folder is ReportTemplateAnalysisGeneral.
			tempReportItemsList.Add(new TemplatedReportItemViewModel("(Start Date Time)", "/VALLEVEX;component/Images/ReportTemplateAnalysisGeneral/AnalysisStartDateTime.png"));
			tempReportItemsList.Add(new TemplatedReportItemViewModel("(Site Name)", "/VALLEVEX;component/Images/ReportTemplateAnalysisGeneral/AnalysisSiteName.png"));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30002), GetText(23438)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30076), GetText(23530)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30126), GetText(23592)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30150), GetText(23628)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30184), GetText(23680)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30238), GetText(23752)));

			// AnalysisGeneral gets eight items, two literal and six looked up.
			this.ReportItemsList.Add(TemplatedReportItemsDecoding.CodePairsGroup.AnalysisGeneral, tempReportItemsList);

			// Assigning a new list here, rather than clearing the old one, keeps AnalysisGeneral's
			// items intact, since the dictionary still refers to the earlier list object. A Clear
			// call would empty that group too.
			tempReportItemsList = new List<TemplatedReportItemViewModel>();

			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30294), GetText(23820)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30316), GetText(23854)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30376), GetText(23932)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30436), GetText(24010)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30458), GetText(24044)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30500), GetText(24104)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30522), GetText(24138)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30564), GetText(24198)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30600), GetText(24246)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30636), GetText(24294)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30658), GetText(24328)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30680), GetText(24362)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30702), GetText(24396)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30724), GetText(24430)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30766), GetText(24484)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30808), GetText(24538)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30844), GetText(24586)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30900), GetText(24654)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30936), GetText(24702)));

			// AnalysisHeartRate holds nineteen looked-up items and no literals.
			this.ReportItemsList.Add(TemplatedReportItemsDecoding.CodePairsGroup.AnalysisHeartRate, tempReportItemsList);

			// A new list again, for the same reason as after AnalysisGeneral.
			tempReportItemsList = new List<TemplatedReportItemViewModel>();

			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(30992), GetText(24770)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31014), GetText(24804)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31056), GetText(24864)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31078), GetText(24898)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31120), GetText(24958)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31142), GetText(24992)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31164), GetText(25026)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31186), GetText(25060)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31208), GetText(25094)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31238), GetText(25136)));

			// AnalysisRR holds ten looked-up items.
			this.ReportItemsList.Add(TemplatedReportItemsDecoding.CodePairsGroup.AnalysisRR, tempReportItemsList);

			tempReportItemsList = new List<TemplatedReportItemViewModel>();

			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31262), GetText(25172)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31296), GetText(25218)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31332), GetText(25272)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31366), GetText(25318)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31398), GetText(25362)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31426), GetText(25408)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31456), GetText(25456)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31476), GetText(25488)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31516), GetText(25546)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31554), GetText(25596)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31588), GetText(25642)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31632), GetText(25698)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31690), GetText(25768)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31742), GetText(25832)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31798), GetText(25900)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31856), GetText(25970)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31908), GetText(26034)));

			// AnalysisVentricular holds seventeen looked-up items.
			this.ReportItemsList.Add(TemplatedReportItemsDecoding.CodePairsGroup.AnalysisVentricular, tempReportItemsList);

			tempReportItemsList = new List<TemplatedReportItemViewModel>();

			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31964), GetText(26102)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(31990), GetText(26140)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32020), GetText(26182)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32058), GetText(26238)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32088), GetText(26280)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32128), GetText(26332)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32154), GetText(26370)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32196), GetText(26424)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32232), GetText(26472)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32272), GetText(26524)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32314), GetText(26578)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32350), GetText(26626)));

			// AnalysisSupraventricular holds twelve looked-up items.
			this.ReportItemsList.Add(TemplatedReportItemsDecoding.CodePairsGroup.AnalysisSupraventricular, tempReportItemsList);

			tempReportItemsList = new List<TemplatedReportItemViewModel>();

			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32390), GetText(26678)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32422), GetText(26728)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32456), GetText(26774)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32488), GetText(26818)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32516), GetText(26864)));

			// AnalysisST holds five looked-up items; it is the last of the six groups filled by
			// this method.
			this.ReportItemsList.Add(TemplatedReportItemsDecoding.CodePairsGroup.AnalysisST, tempReportItemsList);
		}

		/// <summary>
		/// Initiate values of analysis HRV/QT.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitValuesAnalysisHRVQT()
		{
			// The last group filled by the constructor, using the same literal-then-looked-up
			// layout as the other groups.
			List<TemplatedReportItemViewModel> tempReportItemsList = new List<TemplatedReportItemViewModel>();

			// Literal entries for this group use images from the ReportTemplateAnalysisHRVQT
			// folder.
			tempReportItemsList.Add(new TemplatedReportItemViewModel("(Duration)", "/VALLEVEX;component/Images/ReportTemplateAnalysisHRVQT/Duration.png"));
			tempReportItemsList.Add(new TemplatedReportItemViewModel("(Number of Records)", "/VALLEVEX;component/Images/ReportTemplateAnalysisHRVQT/RecNum.png"));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32574), GetText(26958)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32596), GetText(26992)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32618), GetText(27026)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32638), GetText(27058)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32654), GetText(27086)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32672), GetText(27116)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32690), GetText(27146)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32704), GetText(27172)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32718), GetText(27198)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32738), GetText(27230)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32758), GetText(27262)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32776), GetText(27292)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32790), GetText(27318)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32806), GetText(27346)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32822), GetText(27374)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32838), GetText(27402)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32854), GetText(27430)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32876), GetText(27464)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32898), GetText(27498)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32918), GetText(27530)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32934), GetText(27558)));
			tempReportItemsList.Add(new TemplatedReportItemViewModel(GetText(32952), GetText(27588)));

			// HRVQT gets twenty-four items, two literal and twenty-two looked up. After this line
			// the dictionary holds eleven groups.
			this.ReportItemsList.Add(TemplatedReportItemsDecoding.CodePairsGroup.HRVQT, tempReportItemsList);
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Returns a text from the string table.
		/// </summary>
		/// <param name="id">Text id.</param>
		/// <returns>The text.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string GetText(int id)
		{
			// Forwards the id to Resources2.StringTable.ubw and returns its result unchanged, with
			// no caching and no check on the returned value. Because the method is internal and
			// static, other code in the assembly can use the same lookup without an instance.
			return Resources2.StringTable.ubw(id);
		}

		#endregion
	}
}
