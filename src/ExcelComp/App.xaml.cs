/*
 * Takes the first two command-line arguments as the paths of the files to compare and loads the
 * saved Config at startup, before the StartupUri window opens. Any exception from Load is
 * swallowed, so startup goes on with whatever the new Config holds. Other code reaches these
 * members through App.Current, and SaveConfig writes the settings back.
 */
using ExcelComp.Models;
using System;
using System.IO;
using System.Reflection;
using System.Windows;

namespace ExcelComp
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// アプリケーション名 (ウインドウのタイトルとメッセージボックスに表示する)
        /// </summary>
        public const string Name = "ExcelComp";

        /// <summary>
        /// アセンブリのバージョン
        /// </summary>
        public static string Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        /// <summary>
        /// The new modifier hides Application.Current so callers get App without a cast; the cast
        /// throws if the running Application is not an App.
        /// </summary>
        public static new App Current
        {
            get { return (App)Application.Current; }
        }

        /// <summary>
        /// 設定
        /// </summary>
        public Config Config { get; set; }

        /// <summary>
        /// 設定を保存するフォルダ
        /// </summary>
        public string AppDataFolder
        {
            // The path is computed on each get, and nothing here creates the folder.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Name); }
        }

        /// <summary>
        /// コマンドラインで指定されたファイルパス
        /// </summary>
        public string FilePath1 { get; set; }
        public string FilePath2 { get; set; }

        /// <summary>
        /// 起動時に呼ばれる (StartupUri のウインドウより先)
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // 最初の 2 つの引数を比較するファイルとする
            if (e.Args.Length > 0) FilePath1 = e.Args[0];
            // Arguments past the second are ignored; with fewer arguments the paths stay null.
            if (e.Args.Length > 1) FilePath2 = e.Args[1];

            // 設定を読み込む。ファイルが無い、空、読めない場合は既定値のまま
            Config = new Config();
            try
            {
                Config.Load();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 設定を保存する
        /// </summary>
        public void SaveConfig()
        {
            // Config is only created in Application_Startup, so this must not run before it.
            Config.Save();
        }
    }
}
