/*
 * Saves image bytes to the gallery under a given file name.
 */
namespace GuitarFretboard.Services;

public interface IGalleryService
{
    Task SaveImage(byte[] data, string filename);
}
