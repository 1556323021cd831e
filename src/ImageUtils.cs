namespace branelor {
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;

	public static class ImageUtils {
		public static string GetFileNameExtFromImageFormat(ImageFormat format) {
			string ext;
			if (null == format) {
				ext = "";
			} else if(ImageFormat.Icon.Equals(format)){
				ext = "ico";
			} else if(ImageFormat.Png.Equals(format)){
				ext = "png";
			} else if(ImageFormat.Bmp.Equals(format)){
				ext = "bmp";
			} else if(ImageFormat.Jpeg.Equals(format)){
				ext = "jpg";
			} else if(ImageFormat.Gif.Equals(format)){
				ext = "gif";
			} else {
				ext = "";
			}
			return ext;
		} //end 'GetFileNameExtFromImageFormat' method.

		public static void DrawSemiTransparent(this Image image, Graphics g, Point location, Size forcedSize = new Size(), float transparency = 0.5f) {
			if (null == image) return;

			// The copy is made as a Bitmap so any Image type can be drawn; it is disposed after
			// the draw.
			using (Bitmap origBitmap = new Bitmap(image)) {
				if (null != origBitmap) {
					int width, height;
					// A default Size() equals Size.Empty, so leaving forcedSize out draws at the
					// bitmap's own size.
					if (Size.Empty != forcedSize) {
						width = forcedSize.Width;
						height = forcedSize.Height;
					} else {
						width = origBitmap.Width;
						height = origBitmap.Height;
					}

					// An identity matrix apart from the alpha scale: 0.5 halves every pixel's
					// alpha, 1 leaves it unchanged and 0 makes the image invisible.
					float[][] colorMatrixElements = {
						new float[] { 1, 0, 0, 0, 0 },
						new float[] { 0, 1, 0, 0, 0 },
						new float[] { 0, 0, 1, 0, 0 },
						new float[] { 0, 0, 0, transparency, 0 },
						new float[] { 0, 0, 0, 0, 1 } };
					ColorMatrix colorMatrix = new ColorMatrix(colorMatrixElements);
					using (var imgAttribute = new ImageAttributes()) {

						imgAttribute.SetColorMatrix(colorMatrix,
							ColorMatrixFlag.Default,
							ColorAdjustType.Bitmap);
						g.DrawImage(origBitmap,
							new Rectangle(location.X, location.Y, width, height),
							0, 0, origBitmap.Width, origBitmap.Height,
							GraphicsUnit.Pixel,
							imgAttribute);
					} //end using
				} //end if
			} //end using

		} //end 'DrawSemiTransparent' method


		/// <summary>
		/// WARNING: It's your responsibility to clean up/dispose of this.
		/// </summary>
		/// <param name="base64String">e.g. returned from GetCurrentCloudPasteBase64Str.</param>
		/// <returns></returns>
		public static Bitmap Base64StringToBitmap(string base64String) {
			//got this from internet.
			byte[] byteBuffer = Base64StrToBytes(base64String);
			// GDI+ needs the source stream kept open for the bitmap's lifetime, so it is left to the
			// collector with the bitmap; a MemoryStream holds no unmanaged resources.
			MemoryStream memoryStream = new MemoryStream(byteBuffer);
			return (Bitmap)Image.FromStream(memoryStream);
		} //end 'Base64StringToBitmap' method.

		//Found at: http://stackoverflow.com/a/20433028.
		public static byte[] Base64StrToBytes(string base64Str) {
			// Malformed input throws FormatException and null throws ArgumentNullException.
			return Convert.FromBase64String(base64Str);
		}
	} //end 'ImageUtils' class
} //end 'branelor' namespace.
