/*
 * Manages fretboard pattern groups and the patterns inside them. Groups are read per tuning id and
 * scale id pair. Groups and patterns can be added, updated and deleted singly, or deleted in bulk
 * for one scale or one tuning. It can check whether any patterns exist for either, and it has two
 * seeding steps, PreSeedAndMigrate and SeedAndMigrate.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Services;

internal interface IFretboardPatternService
{
    Task<IEnumerable<FretboardPatternGroup>> GetGroups(int tuningId, int scaleId);

    Task AddGroup(FretboardPatternGroup group);
    Task DeleteGroup(int id);
    Task UpdateGroup(FretboardPatternGroup group);

    Task AddPattern(FretboardPattern pattern);
    Task DeletePattern(int id);
    Task UpdatePattern(FretboardPattern pattern);

    Task DeleteGroupsWithPatternsForScale(int scaleId);
    Task DeleteGroupsWithPatternsForTuning(int tuningId);

    Task<bool> AnyPatternsForScale(int scaleId);
    Task<bool> AnyPatternsForTuning(int tuningId);

    Task PreSeedAndMigrate();
    Task SeedAndMigrate();
}
