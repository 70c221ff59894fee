/*
 * View model for the mission editor: it holds the mission source text, its file path and a
 * modified flag, and exposes open, save, save-as, build, download and upload commands, each paired
 * with a CanDo guard property for Stylet. Build saves the file, compiles it with FlyCompiler,
 * appends compiler messages to StrOutMsg and fills FlyCmdData with one row per compiled command.
 * Download and upload go through the container's UAVAdmin and pass this object as the IMonNotify
 * sink, whose Error, Complete and StepInfo methods set StrStatus and Percent. SourceCode,
 * IsModified and IsBuzy raise change notifications for each guard that reads them, so enabled
 * states follow the data.
 */
using Component.Mission;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Component.Share;
using HostShare;
using HostShare.UAV;
using Stylet;
using StyletIoC;

namespace MissionEditor
{
    /// <summary>
    ///     主视图模型
    /// </summary>
    public class MissionEditorViewModel : Screen, IMonNotify
    {
        private readonly IContainer _container;
        private readonly IWindowManager _winManager;
        private int _percent;
        private string _strStatus;
        public MissionEditorViewModel(IContainer container, IWindowManager winManager)
        {
            _winManager = winManager;
            _container = container;
            this.DisplayName = Tr.Get("MissionEditor.Text");

            #region 初始化高亮
            // The highlighting definition is optional and is looked up in the application base
            // directory; when the file is missing, no custom highlighting is registered.
            string highlightFile = Path.Combine(AppContext.BaseDirectory, "CustomHighlighting.xshd");
            if (File.Exists(highlightFile))
            {
                using XmlTextReader reader = new XmlTextReader(highlightFile);
                var highlight = HighlightingLoader.Load(reader, HighlightingManager.Instance);
                // Registration goes into the shared HighlightingManager instance under the name
                // "CustomHighlighting" and the ".cool" extension.
                HighlightingManager.Instance.RegisterHighlighting("CustomHighlighting", new[] { ".cool" }, highlight);
            }

            #endregion

            // The six columns are in a fixed order that GenCmdData relies on when it fills rows by
            // index 0 to 5, so adding or reordering columns here must be matched there.
            FlyCmdData = new DataTable("FlyCmdItem");
            FlyCmdData.Columns.Add("Name");
            FlyCmdData.Columns.Add("ID");
            FlyCmdData.Columns.Add("P1");
            FlyCmdData.Columns.Add("P2");
            FlyCmdData.Columns.Add("P3");
            FlyCmdData.Columns.Add("P4");
        }

        /// <summary>
        ///     当前进度百分比
        /// </summary>
        public int Percent
        {
            get => _percent;
            set
            {
                if (_percent == value)
                {
                    return;
                }
                _percent = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        ///     操作状态信息
        /// </summary>
        public string StrStatus
        {
            get => _strStatus;
            set
            {
                if(string.Equals(_strStatus, value, StringComparison.Ordinal))
                {
                    return;
                }
                _strStatus = value;
                this.OnPropertyChanged();
            }
        }

        private string _sourceCode;

        /// <summary>
        ///     源码
        /// </summary>
        public string SourceCode
        {
            get => _sourceCode;
            set
            {
                if(string.Equals(_sourceCode, value, StringComparison.Ordinal))
                {
                    return;
                }
                // IsModified is set on every real change, including text loaded by DoCmdOpen or
                // DoCmdDownload, so freshly loaded text counts as modified until it is saved.
                IsModified = true;
                this.SetAndNotify(ref _sourceCode, value);
                // These guards test that SourceCode is non-empty, so they are re-announced to
                // enable save-as, build, download and upload once text appears.
                this.OnPropertyChanged(nameof(CanDoCmdSaveAs));
                this.OnPropertyChanged(nameof(CanDoCmdBuild));
                this.OnPropertyChanged(nameof(CanDoCmdDownload));
                this.OnPropertyChanged(nameof(CanDoCmdUpload));
                this.OnPropertyChanged();
            }
        }

        private string _fileName;

        /// <summary>
        ///     路径和文件名
        /// </summary>
        public string FileName
        {
            get => _fileName;
            set
            {
                if(string.Equals(_fileName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _fileName = value;
                this.OnPropertyChanged();
            }
        }

        private bool _isModified;

        /// <summary>
        ///     是否已经被修改
        /// </summary>
        public bool IsModified
        {
            get => _isModified;
            set
            {
                if (_isModified == value)
                {
                    return;
                }
                _isModified = value;
                // CanDoCmdSave reads this flag, so the save command is enabled and disabled along
                // with it.
                this.OnPropertyChanged(nameof(CanDoCmdSave));
                this.OnPropertyChanged();
            }
        }

        private string _strOutMsg;

        /// <summary>
        ///     输出源码处理的信息
        /// </summary>
        public string StrOutMsg
        {
            get => _strOutMsg;
            set
            {
                if(string.Equals(_strOutMsg, value, StringComparison.Ordinal))
                {
                    return;
                }
                _strOutMsg = value;
                this.OnPropertyChanged();
            }
        }

        private DataTable _flyCmdData;

        /// <summary>
        ///     源码编译后得到
        /// </summary>
        public DataTable FlyCmdData
        {
            get => _flyCmdData;
            set
            {
                // Notification happens only when another table instance is assigned; rows added to
                // or cleared from the current table are not announced by this setter.
                if (Equals(_flyCmdData, value))
                {
                    return;
                }
                _flyCmdData = value;
                this.OnPropertyChanged();
            }
        }

        private bool _isBuzy;


        public bool IsBuzy
        {
            get => _isBuzy;
            set
            {
                if(_isBuzy == value)
                {
                    return;
                }
                _isBuzy = value;
                // Every command guard reads IsBuzy, so all of them are re-announced to disable the
                // commands while an upload runs and enable them again afterwards.
                this.OnPropertyChanged(nameof(CanDoCmdOpen));
                this.OnPropertyChanged(nameof(CanDoCmdSave));
                this.OnPropertyChanged(nameof(CanDoCmdSaveAs));
                this.OnPropertyChanged(nameof(CanDoCmdBuild));
                this.OnPropertyChanged(nameof(CanDoCmdDownload));
                this.OnPropertyChanged(nameof(CanDoCmdUpload));
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        ///     是否能当前操作
        /// </summary>
        public bool CanDoCmdOpen => !IsBuzy;

        /// <summary>
        ///     当前操作
        /// </summary>
        public void DoCmdOpen()
        {
            OpenFileDialog dlg = new OpenFileDialog
            {
                Filter = Tr.Get("Mission") + "|*.fly"
            };
            if (dlg.ShowDialog() != true)
            {
                return;
            }
            var sFile = dlg.FileName;
            // If the chosen file no longer exists, the command returns without touching the
            // editor.
            if (!File.Exists(sFile))
            {
                return;
            }
            // The file is read with Encoding.Default, the same encoding the save and upload paths
            // use for writing.
            SourceCode = File.ReadAllText(sFile, Encoding.Default);
            FileName = Path.GetFullPath(sFile);
        }

        /// <summary>
        ///     是否当前执行保存的命令
        /// </summary>
        public bool CanDoCmdSave => IsModified && !IsBuzy;

        /// <summary>
        ///     保存的命令的动作
        /// </summary>
        public void DoCmdSave()
        {
            // With no path yet, saving asks for one; cancelling that dialog writes nothing and
            // leaves IsModified as it was.
            if (string.IsNullOrEmpty(FileName))
            {
                SaveFileDialog dlg = new SaveFileDialog
                {
                    Filter = Tr.Get("Mission") + "|*.fly"
                };
                if (dlg.ShowDialog() != true)
                {
                    return;
                }
                FileName = Path.GetFullPath(dlg.FileName);
            }
            // The text is written even when IsModified is false, since DoCmdBuild calls this
            // method unconditionally.
            File.WriteAllText(FileName, SourceCode, Encoding.Default);
            IsModified = false;
            StrStatus = Tr.Get("Save") + " " + Tr.Get("Success");
        }

        /// <summary>
        ///     是否能执行当前操作
        /// </summary>
        public bool CanDoCmdSaveAs => !string.IsNullOrEmpty(SourceCode) && !IsBuzy;

        /// <summary>
        ///     执行当前操作
        /// </summary>
        public void DoCmdSaveAs()
        {
            SaveFileDialog dlg = new SaveFileDialog
            {
                Filter = Tr.Get("Mission") + "|*.fly"
            };
            if (dlg.ShowDialog() != true)
            {
                return;
            }
            FileName = Path.GetFullPath(dlg.FileName);
            File.WriteAllText(FileName, SourceCode, Encoding.Default);
            IsModified = false;
            StrStatus = Tr.Get("SaveAs") + " " + Tr.Get("Success");
        }

        /// <summary>
        ///     是否能执行当前操作
        /// </summary>
        public bool CanDoCmdBuild => !string.IsNullOrEmpty(SourceCode) && !IsBuzy;

        /// <summary>
        ///     执行当前操作
        /// </summary>
        public void DoCmdBuild()
        {
            // Status, messages and the command table are cleared first, so that what is shown
            // afterwards comes only from this build.
            StrStatus = string.Empty;
            StrOutMsg = string.Empty;
            FlyCmdData.Rows.Clear();
            try
            {
                FlyCompiler cmp = new FlyCompiler();
                // The handler is attached before compiling, so every message raised during Compile
                // is appended to StrOutMsg.
                cmp.CmpEvent += OnCmpEvent;
                // The compiler reads from FileName, not from SourceCode, so the editor text is
                // saved first; if the save dialog is cancelled, FileName stays empty and Compile
                // receives that empty path.
                DoCmdSave();
                // On a failed compile, only the compiler messages in StrOutMsg remain and the
                // table stays empty.
                if (!cmp.Compile(FileName))
                {
                    return;
                }
                GenCmdData(cmp.CmdList);
            }
            catch(Exception exp)
            {
               // Exceptions from saving or compiling are shown through the container's
               // InfoBoxViewModel, with a null message turned into an empty string.
               _container.Get<InfoBoxViewModel>().Error(exp.Message ?? "");
            }
        }

        private void GenCmdData(IEnumerable<FlyCmdItem> items)
        {
            // This second FlyCompiler is used only to look up each command id's KeyName through
            // its TokenAdmin.
            FlyCompiler cmp = new FlyCompiler();
            FlyCmdData.Rows.Clear();
            foreach (var item in items)
            {
                var row = FlyCmdData.NewRow();
                row[0] = cmp.TokenAdmin.Get(item.Id).KeyName;
                row[1] = item.Id;
                row[2] = item.P1;
                row[3] = item.P2;
                // P1 and P2 are stored as they are, while P3 and P4 are shown as DataUtils.HexStr
                // of their Bytes with the argument 4.
                row[4] = DataUtils.HexStr(item.P3.Bytes, 4);
                row[5] = DataUtils.HexStr(item.P4.Bytes, 4);
                FlyCmdData.Rows.Add(row);
            }
        }

        private void OnCmpEvent(CmpEventArgs e)
        {
            // Each message appends one line; warnings and errors also carry the row, for example
            // an error "x" on row 12 appends "[Error]:x [Line]:12", with the tag translated by Tr.
            // Any other type throws ArgumentOutOfRangeException.
            switch (e.Type)
            {
                case CmpEventArgs.MsgType.Info:
                    StrOutMsg += $"[{Tr.Get("Info")}]:{e.Msg}\r\n";
                    break;
                case CmpEventArgs.MsgType.Warn:
                    StrOutMsg += $"[{Tr.Get("Warn")}]:{e.Msg} [Line]:{e.ErrorRow}\r\n";
                    break;
                case CmpEventArgs.MsgType.Error:
                    StrOutMsg += $"[{Tr.Get("Error")}]:{e.Msg} [Line]:{e.ErrorRow}\r\n";
                    break;
                default: throw new ArgumentOutOfRangeException();
            }
        }


        /// <summary>
        ///     是否能执行当前操作
        /// </summary>
        public bool CanDoCmdDownload => !string.IsNullOrEmpty(SourceCode) && !IsBuzy;

        /// <summary>
        ///     执行当前操作
        /// </summary>
        public async void DoCmdDownload()
        {
             // Download clears StrOutMsg and passes this object as the progress sink but does not
             // set IsBuzy.
             var admin = _container.Get<UAVAdmin>();
             StrOutMsg = string.Empty;
             if (await admin.ReadMission(this))
             {
                 // Only when ReadMission returns true is the UAV's mission text put into the
                 // editor, through the SourceCode setter, which marks it modified when the text
                 // differs.
                 SourceCode = admin.CurrUAV.Mission;
             }
        }


        /// <summary>
        ///     是否能执行当前操作
        /// </summary>
        public bool CanDoCmdUpload => !string.IsNullOrEmpty(SourceCode) && !IsBuzy;

        /// <summary>
        ///     执行当前操作
        /// </summary>
        public async void DoCmdUpload()
        {
            StrStatus = string.Empty;
            // WriteMission takes a file path, so upload needs the text on disk and asks for a path
            // when none exists; cancelling returns before IsBuzy is set.
            if (string.IsNullOrEmpty(FileName))
            {
                SaveFileDialog dlg = new SaveFileDialog
                {
                    Filter = Tr.Get("Mission") + "|*.fly"
                };
                if (dlg.ShowDialog() != true)
                {
                    return;
                }
                FileName = Path.GetFullPath(dlg.FileName);
            }
            // IsBuzy disables all commands for the whole upload; the finally block clears it after
            // both success and failure.
            IsBuzy = true;
            try
            {
                // The current editor text is written to FileName so that the uploaded file matches
                // the editor, but IsModified is not cleared here.
                await File.WriteAllTextAsync(FileName, SourceCode, Encoding.Default);
                var admin = _container.Get<UAVAdmin>();
                StrOutMsg = string.Empty;
                // Progress is reported back through Error, Complete and StepInfo on this object,
                // which update StrStatus and Percent.
                await admin.WriteMission(FileName, 1, this);
                // The commands stay disabled for one more second after WriteMission finishes.
                await Task.Delay(1000);
            }
            catch (Exception exp)
            {
                // An exception is shown like a reported error: its message goes into StrStatus and
                // Percent goes to 100.
                Error(exp.Message);
            }
            finally
            {
                IsBuzy = false;
            }
        }

        /// <summary>
        /// 出错
        /// </summary>
        /// <param name="info"></param>
        public void Error(string info)
        {
            // Error and Complete differ only in the message they receive; both set Percent to 100.
            StrStatus = info;
            Percent = 100;
        }

        /// <summary>
        /// 上传完成
        /// </summary>
        /// <param name="info"></param>
        public void Complete(string info)
        {
            StrStatus = info;
            Percent = 100;
        }

        /// <summary>
        /// 上传中...
        /// </summary>
        /// <param name="info"></param>
        /// <param name="pct"></param>
        public void StepInfo(string info, int pct)
        {
            // The percentage is stored unchanged, and the Percent setter raises a notification
            // only when the value differs.
            StrStatus = info;
            Percent = pct;
        }

        private bool _isCancel;

        /// <summary>
        /// 是否中断执行
        /// </summary>
        public bool IsCancel {
            get { return _isCancel; }
            set
            {
                if (_isCancel == value) return;
                _isCancel = value;
                OnPropertyChanged();
            }
        }
    }
}
