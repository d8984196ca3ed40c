/*
 * Declares a read-write fbPicture property that the Facebook interface inherits.
 */
namespace Assets.Scripts.Framework.Services.Facebook.Extensions.Picture
{
	public interface FacebookPictures
	{
		PictureImplementation fbPicture { get; set; }
	}
}
