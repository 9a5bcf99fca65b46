namespace UninstallSupport.Core;

/// <summary>
/// Xử lý đường dẫn binary (ImagePath của dịch vụ, file driver) theo kiểu Windows.
/// </summary>
internal static class ImagePathResolver
{
    /// <summary>
    /// Phần tên file sau dấu '\' hoặc '/' cuối cùng. Không bao giờ ném lỗi, và cho cùng kết quả
    /// trên Linux lẫn Windows (Path.GetFileName trên Linux không tách theo '\').
    /// </summary>
    public static string SafeFileName(string path)
        => string.IsNullOrEmpty(path) ? "" : path[(path.LastIndexOfAny(['\\', '/']) + 1)..];
}
