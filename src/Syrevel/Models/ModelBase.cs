using Syrevel.ViewModels;

namespace Syrevel.Models
{
    /// <summary>
    /// Modelのベースクラス: ViewModelBase と同じ変更通知を持つ
    /// </summary>
    public class ModelBase : ViewModelBase
    {
    }
}
