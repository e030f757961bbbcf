/*
 * Produces a display name for a spelled note in one of five naming systems chosen by NotesType, or
 * for the note together with its enharmonic equivalents. The English, Romance and Cyrillic styles
 * build a base letter or syllable and append EnharmonicToSharpFlat's text. German spells
 * accidentals with its own suffixes, and fixed-Do solfege returns one syllable per letter and
 * accidental. The German and fixed-Do builders reject more than three accidentals in either
 * direction.
 */
using GuitarFretboard.Models;
using System;
using System.Linq;

namespace GuitarFretboard.Extensions
{
    internal static class NotesTypeExtensions
    {
        /// <summary>
        /// Any NotesType value outside the five handled here throws NotSupportedException.
        /// </summary>
        public static string GetNameForNote(this NotesType notesType, NoteWithEnharmonic note)
        {
            switch(notesType)
            {
                case NotesType.English: return GetEnglishNoteName(note);
                case NotesType.SolfegeFixedDo: return GetSolfegeFixedDoNoteName(note);
                case NotesType.SolfegeFixedDoRomance: return GetSolfegeFixedDRomanceoNoteName(note);
                case NotesType.German: return GetGermanNoteName(note);
                case NotesType.SolfegeFixedDoCyrillic: return GetSolfegeFixedDoCyrillicNoteName(note);
                default: throw new NotSupportedException("No such note type");
            }
        }
        
        /// <summary>
        /// Names the note and each equivalent listed by
        /// ListEnharmonicEquivalentsIncludingSourceNote, in that list's order, joined by separator.
        /// </summary>
        public static string GetNameForNoteWithEnharmonicEquivalents(this NotesType notesType, NoteWithEnharmonic note, string separator=" / ")
        {
            var equivalents = note.ListEnharmonicEquivalentsIncludingSourceNote();
            return String.Join(separator, equivalents.Select(x => notesType.GetNameForNote(x)));
        }
        
        /// <summary>
        /// Only accidental counts from −3 to 3 are accepted; anything beyond is rejected before a
        /// spelling is built.
        /// </summary>
        private static string GetGermanNoteName(NoteWithEnharmonic note)
        {
            if (Math.Abs(note.Enharmonic) > 3) throw new NotSupportedException("Quadruple flats and sharps aren't supported");
            
            // B is written H here; the single-flat case below replaces the whole name with B.
            var noteBase = note.Note switch
            {
                PureNote.C => "C",
                PureNote.D => "D",
                PureNote.E => "E",
                PureNote.F => "F",
                PureNote.G => "G",
                PureNote.A => "A",
                PureNote.B => "H",
                _ => throw new NotSupportedException("SUch note doesn't exist")
            };

            if (note.Enharmonic ==0)
            {
                return noteBase;
            }

            // Double and triple accidentals are handled before single ones; for any flat, the
            // suffix depends on the letter.
            var isVowelLetter = note.Note == PureNote.E || note.Note == PureNote.A;
            if(Math.Abs(note.Enharmonic) == 2)
            {
                // A doubled sharp becomes "isis", so A with −2 gives "Ases" and B with −2 gives
                // "Heses".
                return noteBase + (note.Enharmonic >0 ? "isis" : (isVowelLetter ? "ses" : "eses"));
            }

            if (Math.Abs(note.Enharmonic) == 3)
            {
                // Triple accidentals extend the same pattern, e.g. E with −3 gives "Eseses" and G
                // with 3 gives "Gisisis".
                return noteBase + (note.Enharmonic > 0 ? "isisis" : (isVowelLetter ? "seses" : "eseses"));
            }

            if (note.Enharmonic == 1)
            {
                // Every letter takes "is" for one sharp, H included, giving "His".
                return noteBase + "is";
            }

            if (note.Enharmonic == -1)
            {
                // With one flat, C, D, F and G add "es" and E and A add only "s" (Es, As), while H
                // is replaced by the whole name "B".
                if(note.Note == PureNote.C || note.Note == PureNote.D || note.Note == PureNote.F || note.Note == PureNote.G)
                {
                    return noteBase + "es";
                }
                else if(note.Note == PureNote.E || note.Note == PureNote.A)
                {
                    return noteBase + "s";
                }
                else if (note.Note == PureNote.B)
                {
                    return "B";
                }
                throw new NotSupportedException("No such note");
            }

            throw new NotSupportedException("SUch note isn't supported");

        }
        
        /// <summary>
        /// The letter text comes from PureNote's member names; unlike the German and fixed-Do
        /// builders, no accidental range is checked here.
        /// </summary>
        private static string GetEnglishNoteName(NoteWithEnharmonic note)
        {
            return note.Note.ToString() + note.Enharmonic.EnharmonicToSharpFlat();

        }
        
        private static string GetSolfegeFixedDRomanceoNoteName(NoteWithEnharmonic note)
        {
            // The seventh letter is Si, and the accidental text appended is the same as for the
            // English names.
            var noteBase = note.Note switch
            {
                PureNote.C => "Do",
                PureNote.D => "Re",
                PureNote.E => "Mi",
                PureNote.F => "Fa",
                PureNote.G => "Sol",
                PureNote.A => "La",
                PureNote.B => "Si",
                _ => throw new NotSupportedException("SUch note doesn't exist")
            };

            return noteBase + note.Enharmonic.EnharmonicToSharpFlat();
        }
        
        private static string GetSolfegeFixedDoCyrillicNoteName(NoteWithEnharmonic note)
        {
            // Uses Cyrillic syllables with the same appended accidental text as the English and
            // Romance styles.
            var noteBase = note.Note switch
            {
                PureNote.C => "До",
                PureNote.D => "Ре",
                PureNote.E => "Мі",
                PureNote.F => "Фа",
                PureNote.G => "Соль",
                PureNote.A => "Ля",
                PureNote.B => "Сі",
                _ => throw new NotSupportedException("SUch note doesn't exist")
            };

            return noteBase + note.Enharmonic.EnharmonicToSharpFlat();
        }

        private static string GetSolfegeFixedDoNoteName(NoteWithEnharmonic note)
        {
            // Out-of-range accidentals are rejected first, so within −3..3 every letter block
            // below returns for each of the seven values.
            if (Math.Abs(note.Enharmonic) > 3)
            {
                throw new NotSupportedException("Not supported note " +  note.Serialize());
            }
            // Double and triple accidentals return the syllable of the pitch they reach, e.g. C
            // with 2 returns Re and C with −3 returns La. Single accidentals use chromatic
            // syllables such as Di and De.
            if (note.Note == PureNote.C)
            {
                if (note.Enharmonic == 3)
                {
                    return "Ri";
                }
                if (note.Enharmonic == 2)
                {
                    return "Re";
                }
                if (note.Enharmonic == 1)
                {
                    return "Di";
                }
                if (note.Enharmonic == 0)
                {
                    return "Do";
                }
                if (note.Enharmonic == -1)
                {
                    return "De";
                }
                if (note.Enharmonic == -2)
                {
                    return "Te";
                }
                if (note.Enharmonic == -3)
                {
                    return "La";
                }
            }
            // D follows the same scheme: three up reaches Fa, two down Do and three down Ti.
            if (note.Note == PureNote.D)
            {
                if (note.Enharmonic == 3)
                {
                    return "Fa";
                }
                if (note.Enharmonic == 2)
                {
                    return "Mi";
                }
                if (note.Enharmonic == 1)
                {
                    return "Ri";
                }
                if (note.Enharmonic == 0)
                {
                    return "Re";
                }
                if (note.Enharmonic == -1)
                {
                    return "Ra";
                }
                if (note.Enharmonic == -2)
                {
                    return "Do";
                }
                if (note.Enharmonic == -3)
                {
                    return "Ti";
                }
            }
            // E's single sharp returns Ma, while two and three up return Fi and Sol.
            if (note.Note == PureNote.E)
            {
                if (note.Enharmonic == 3)
                {
                    return "Sol";
                }
                if (note.Enharmonic == 2)
                {
                    return "Fi";
                }
                if (note.Enharmonic == 1)
                {
                    return "Ma";
                }
                if (note.Enharmonic == 0)
                {
                    return "Mi";
                }
                if (note.Enharmonic == -1)
                {
                    return "Me";
                }
                if (note.Enharmonic == -2)
                {
                    return "Re";
                }
                if (note.Enharmonic == -3)
                {
                    return "Ra";
                }
            }
            // F three up returns Si and three down returns Re, crossing into neighbouring letters'
            // pitches.
            if (note.Note == PureNote.F)
            {
                if (note.Enharmonic == 3)
                {
                    return "Si";
                }
                if (note.Enharmonic == 2)
                {
                    return "Sol";
                }
                if (note.Enharmonic == 1)
                {
                    return "Fi";
                }
                if (note.Enharmonic == 0)
                {
                    return "Fa";
                }
                if (note.Enharmonic == -1)
                {
                    return "Fe";
                }
                if (note.Enharmonic == -2)
                {
                    return "Me";
                }
                if (note.Enharmonic == -3)
                {
                    return "Re";
                }
            }
            // For G, the single sharp is Si, the single flat is Se, and two down reaches Fa.
            if (note.Note == PureNote.G)
            {
                if (note.Enharmonic == 3)
                {
                    return "Li";
                }
                if (note.Enharmonic == 2)
                {
                    return "La";
                }
                if (note.Enharmonic == 1)
                {
                    return "Si";
                }
                if (note.Enharmonic == 0)
                {
                    return "Sol";
                }
                if (note.Enharmonic == -1)
                {
                    return "Se";
                }
                if (note.Enharmonic == -2)
                {
                    return "Fa";
                }
                if (note.Enharmonic == -3)
                {
                    return "Mi";
                }
            }
            // A three up wraps past the top of the cycle to Do, and two up returns Ti.
            if (note.Note == PureNote.A)
            {
                if (note.Enharmonic == 3)
                {
                    return "Do";
                }
                if (note.Enharmonic == 2)
                {
                    return "Ti";
                }
                if (note.Enharmonic == 1)
                {
                    return "Li";
                }
                if (note.Enharmonic == 0)
                {
                    return "La";
                }
                if (note.Enharmonic == -1)
                {
                    return "Le";
                }
                if (note.Enharmonic == -2)
                {
                    return "Sol";
                }
                if (note.Enharmonic == -3)
                {
                    return "Se";
                }
            }
            // B's single sharp returns To, while two and three up return Di and Re.
            if (note.Note == PureNote.B)
            {
                if (note.Enharmonic == 3)
                {
                    return "Re";
                }
                if (note.Enharmonic == 2)
                {
                    return "Di";
                }
                if (note.Enharmonic == 1)
                {
                    return "To";
                }
                if (note.Enharmonic == 0)
                {
                    return "Ti";
                }
                if (note.Enharmonic == -1)
                {
                    return "Te";
                }
                if (note.Enharmonic == -2)
                {
                    return "La";
                }
                if (note.Enharmonic == -3)
                {
                    return "Le";
                }
            }
            // Reached only when the letter is none of the seven handled above, since each letter
            // block covers every accidental the range check lets through.
            throw new NotSupportedException("Not supported note " + note.Serialize());
        }
        
    }
}
