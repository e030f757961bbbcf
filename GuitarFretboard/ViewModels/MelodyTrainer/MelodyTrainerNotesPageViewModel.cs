/*
 * Runs the melody trainer mode where each answer is the note reached by an interval from the root.
 * The answer pool holds one NoteAnswer per entry in Intervals. The correct answer is the pool
 * entry whose interval offset equals the note's offset from the root. Answer options are that
 * entry plus randomly drawn pool entries that are not Equal to any already chosen. Labels are
 * rebuilt per root, with an optional second label of enharmonic note names or interval names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.Services.Timer;

namespace GuitarFretboard.ViewModels.MelodyTrainer;

class MelodyTrainerNotesPageViewModel : MelodyTrainerBaseViewModel
{
	public override string ScreenName => "Melody trainer notes";

	public override bool IsDirectional => false;

	public override bool IsNoteTrainer => true;

	public MelodyTrainerNotesPageViewModel(
		INavigationService navigationService,
		ITelemetryService telemetryService,
		INoteTrackPlayerService noteTrackPlayerService,
		IMelodyGenerationService melodyGenerationService,
		IScaleService scaleService,
		ITimerService timerService,
		IDialogsService dialogsService,
		ISettingsService settingsService,
		IUIThreadDispatcher uithreadDispatcher,
		IPurchaseService purchaseService,
		INotePlayerService notePlayerService) :
		base(navigationService, telemetryService, noteTrackPlayerService, melodyGenerationService, scaleService, timerService, dialogsService, settingsService, uithreadDispatcher, purchaseService, notePlayerService)
	{
	}

	public override int[] GetAnswerOptionsIndicesForQuestion(NoteOffsetWithOctave previousNote, NoteOffsetWithOctave note, List<MelodyTrainerAnswer> answerPool, int maxNumberOfAnswers)
	{
		// The correct answer's index always comes first; each later pick skips answers Equal to
		// one already chosen, so the options stay distinct.
		var answersIndices = new List<int> { answerPool.IndexOf(GetCorrectAnswer(previousNote, note, answerPool)) };
		for (var i = 1; i < maxNumberOfAnswers; i++)
		{
			var possible = answerPool.Where(
				x =>
				{
					var answer = (NoteAnswer)x;
					if (answersIndices.Any(idx => ((NoteAnswer)answerPool[idx]).Equal(answer)))
					{
						return false;
					}

					return true;
				});
			// The filter runs again for both Count and ElementAt. The loop stops once no distinct
			// answers remain, so fewer than maxNumberOfAnswers indices can come back: a pool of 3
			// distinct answers with a maximum of 5 yields 3.
			var count = possible.Count();
			if (count is 0)
			{
				break;
			}

			answersIndices.Add(answerPool.IndexOf(possible.ElementAt(Random.Shared.Next(count))));
		}

		return answersIndices.ToArray();
	}

	/// <summary>
	/// Every answer is marked Harmonic.
	/// </summary>
	public override IEnumerable<MelodyTrainerAnswer> GetAnswerPool()
		=> Intervals.Select(x => new NoteAnswer { Direction = DirectionType.Harmonic, Interval = x }).ToList();

	public override MelodyTrainerAnswer GetCorrectAnswer(NoteOffsetWithOctave previousNote, NoteOffsetWithOctave note, List<MelodyTrainerAnswer> answersPool)
	{
		// First throws InvalidOperationException when no pool interval has this offset from the
		// root.
		var root = RootNote.ToNoteOffsetWithOctave();
		var offset = note.GetOffsetFromRoot(root);
		return answersPool.First(x => ((NoteAnswer)x).Interval.ToOffset() == offset);
	}

	public override MelodyTrainerAnswer GetAnswerForFirstQuestion(NoteOffsetWithOctave note, List<MelodyTrainerAnswer> answerPool)
	{
		// Uses the same lookup as GetCorrectAnswer; only the root and the note decide the answer.
		var root = RootNote.ToNoteOffsetWithOctave();
		var offset = note.GetOffsetFromRoot(root);
		return answerPool.First(x => ((NoteAnswer)x).Interval.ToOffset() == offset);
	}

	public override void UpdatePoolLabelsForRoot(IEnumerable<MelodyTrainerAnswer> pool, NoteWithEnharmonic root)
	{
		pool.ForEach(
			x =>
			{
				var answer = (NoteAnswer)x;
				var note = root.GetNoteForInterval(answer.Interval);
				x.Name = NotesType.GetNameForNote(note);
				// For any other label type, Equivalents is left as it was.
				if (AdditionalLabelType is MelodyTrainerAdditionalLabelType.EnharmonicEquivalents)
				{
					x.Equivalents = GetEquivalents(note);
				}
				else if (AdditionalLabelType is MelodyTrainerAdditionalLabelType.Opposite)
				{
					var opposite = answer.Interval
						.GetEnharmonicEquivalents()
						.Select(i => _settingsService.IntervalsType.GetNameForInterval(i))
						.ToList();
					// Gives the interval's own name, then the names of its enharmonic equivalents,
					// which are formatted through the settings' IntervalsType.
					x.Equivalents = $"{IntervalsType.GetNameForInterval(answer.Interval)} " + string.Join(" ", opposite);
				}
			});
	}

	private string GetEquivalents(NoteWithEnharmonic note)
	{
		// Keeps only spellings whose Enharmonic value is between -1 and 1, and joins their names
		// with two spaces.
		var equivalents = note.GetEnharmonicEquivalents().Where(x => Math.Abs(x.Enharmonic) <= 1).ToList();
		return string.Join("  ", equivalents.Select(x => NotesType.GetNameForNote(x)));
	}

	private class NoteAnswer : MelodyTrainerAnswer
	{
		public IntervalWithEnharmonic Interval { get; set; }
		public override bool Equal(MelodyTrainerAnswer answer)
		{
			var note = (NoteAnswer)answer;
			// Answers with the same Interval but a different Enharmonic count as distinct options.
			return this.Interval.Interval == note.Interval.Interval && this.Interval.Enharmonic == note.Interval.Enharmonic;
		}
	}
}
