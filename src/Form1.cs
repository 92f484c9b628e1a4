/*
 * A Windows Forms installer that checks whether the openclaw or clawdbot command reports a version
 * and enables the other buttons from that result. The install button checks for Git and Node.js,
 * downloads and runs elevated installers when either is missing or Node.js is too old, installs
 * the npm package globally, then opens onboarding in a console. The two plugin buttons clone or
 * pull a repository into the working directory, install its dependencies and register it locally.
 * All external work goes through three helpers: one collects full output, one streams lines to the
 * text box, and one runs elevated and waits. The process Path variable is shared state that later
 * child processes inherit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace clawdbot_installer
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
            // Button and label Click handlers are wired here, while the designer wires only Load,
            // so adding any of them in the designer as well would make a handler run twice per
            // click.
            this.buttonInstallClawdbot.Click += new System.EventHandler(this.buttonInstallClawdbot_Click);
            this.buttonInstallDingTalk.Click += new System.EventHandler(this.buttonInstallDingTalk_Click);
            this.buttonInstallFeishu.Click += new System.EventHandler(this.buttonInstallFeishu_Click);
            this.buttonStartService.Click += new System.EventHandler(this.buttonStartService_Click);
            this.linkLabelTitle.Click += new System.EventHandler(this.linkLabelTitle_Click);
        }

        private async void Form1_Load(object sender, EventArgs e)
        {
            // The Path is rebuilt first so that the version check can find tools installed after
            // this process's environment was captured.
            RefreshEnvironmentVariables();
            await CheckClawdbotInstallation();
        }

        /// <summary>
        /// Decides the button state: once installed, only the plugin and service buttons are
        /// usable; otherwise only the install button is, since the other buttons call the openclaw
        /// command.
        /// </summary>
        private async Task CheckClawdbotInstallation()
        {
            textBoxOutput.AppendText("正在检查clawdbot是否已安装...\r\n");
            // Going through cmd.exe lets the shell resolve command shims that a direct process
            // start by bare name would not find.
            var output = await RunCommandAndGetOutput("cmd.exe", "/c openclaw --version");
            if (string.IsNullOrEmpty(output))
            {
                // This second command name is tried only when the first call produced no text at
                // all. If cmd.exe runs but cannot find the command, its error text is returned and
                // this fallback is skipped.
                output = await RunCommandAndGetOutput("cmd.exe", "/c clawdbot --version");
            }

            // Error text from cmd.exe is not empty, so the output must also contain "2026" to
            // count as a version. For example, "2026.1.5" passes, while a "not recognized" message
            // fails.
            if (!string.IsNullOrEmpty(output.Trim()) && output.Contains("2026")) // A simple check for a version number
            {
                textBoxOutput.AppendText("clawdbot已安装。版本: " + output.Trim() + "\r\n");
                this.buttonInstallClawdbot.Enabled = false;
                this.buttonInstallDingTalk.Enabled = true;
                this.buttonInstallFeishu.Enabled = true;
                this.buttonStartService.Enabled = true;
            }
            else
            {
                textBoxOutput.AppendText("clawdbot未安装。\r\n");
                this.buttonInstallClawdbot.Enabled = true;
                this.buttonInstallDingTalk.Enabled = false;
                this.buttonInstallFeishu.Enabled = false;
                this.buttonStartService.Enabled = false;
            }
        }


        /// <summary>
        /// Runs the setup in a fixed order: Git, then Node.js, then the npm package. Each installer
        /// is followed by a Path refresh so the next check finds the new tool. Any exception,
        /// including a declined elevation prompt, ends up in the catch block below.
        /// </summary>
        private async void buttonInstallClawdbot_Click(object sender, EventArgs e)
        {
            this.buttonInstallClawdbot.Enabled = false;
            try
            {
                textBoxOutput.AppendText("开始安装clawdbot...\r\n");

                // 1. Check Git
                textBoxOutput.AppendText("正在检查Git...\r\n");
                // If git is not on the Path, starting it throws inside RunCommandAndGetOutput,
                // which returns an empty string and leads to the download branch.
                var gitVersionOutput = await RunCommandAndGetOutput("git", "--version");
                if (string.IsNullOrEmpty(gitVersionOutput) || !gitVersionOutput.Contains("git version"))
                {
                    textBoxOutput.AppendText("未检测到Git，正在下载...\r\n");
                    // The file is saved relative to the current working directory. Download errors
                    // are rethrown by the await and abort the whole install.
                    await DownloadFile("https://downloads.example/clawdbot/Git-2.53.0-64-bit.exe", "git_setup.exe");
                    textBoxOutput.AppendText("Git下载完成，正在自动静默安装...\r\n");
                    await RunInstallerSilently("git_setup.exe", "");
                    textBoxOutput.AppendText("Git安装完成。\r\n");
                    RefreshEnvironmentVariables();
                }
                else
                {
                    textBoxOutput.AppendText("检测到Git版本: " + gitVersionOutput.Trim() + "\r\n");
                }
                
                // 2. Check Node.js
                textBoxOutput.AppendText("正在检查Node.js...\r\n");
                var nodeVersionOutput = await RunCommandAndGetOutput("node", "--version");
                if (string.IsNullOrEmpty(nodeVersionOutput))
                {
                    textBoxOutput.AppendText("未检测到Node.js，正在下载...\r\n");
                    await DownloadFile("https://downloads.example/clawdbot/node-v24.13.0-x64.msi", "node_setup.msi");
                    textBoxOutput.AppendText("Node.js下载完成，正在自动静默安装...\r\n");
                    // The absolute path is passed because msiexec runs as a separate elevated
                    // process and is given only this argument string.
                    await RunInstallerSilently("msiexec.exe", $"/i \"{Path.GetFullPath("node_setup.msi")}\"");
                    textBoxOutput.AppendText("Node.js安装完成。\r\n");
                    RefreshEnvironmentVariables();
                }
                else
                {
                    // Takes the major version from text such as "v24.13.0", which gives 24 and
                    // needs no upgrade. "v18.19.1" gives 18, which is below 22 and triggers a
                    // reinstall.
                    var match = Regex.Match(nodeVersionOutput, @"v(\d+)");
                    if (match.Success && int.TryParse(match.Groups[1].Value, out int nodeVersion))
                    {
                        textBoxOutput.AppendText("检测到Node.js版本: " + nodeVersionOutput.Trim() + "\r\n");
                        if (nodeVersion < 22)
                        {
                            textBoxOutput.AppendText("Node.js版本低于22，正在下载新版本...\r\n");
                            await DownloadFile("https://downloads.example/clawdbot/node-v24.13.0-x64.msi", "node_setup.msi");
                            textBoxOutput.AppendText("新版Node.js下载完成，正在自动静默安装...\r\n");
                            await RunInstallerSilently("msiexec.exe", $"/i \"{Path.GetFullPath("node_setup.msi")}\"");
                            textBoxOutput.AppendText("Node.js升级完成。\r\n");
                            RefreshEnvironmentVariables();
                        }
                    }
                    else
                    {
                        // This branch is reached when node runs but prints nothing matching "v"
                        // followed by digits, so the install stops before npm is used.
                        textBoxOutput.AppendText("无法确定Node.js版本，请确保Node.js已正确安装并重试。\r\n");
                        this.buttonInstallClawdbot.Enabled = true;
                        return;
                    }
                }

                // 3. Install clawdbot
                textBoxOutput.AppendText("环境检查通过，正在安装clawdbot...\r\n");
                string installArgs = "npm install -g openclaw@latest --registry=https://registry.npmmirror.com";
                // Output lines arrive on thread-pool threads from the process events, so each
                // append is marshalled onto the UI thread with Invoke.
                Action<string> appendOutput = (line) => {
                    if (textBoxOutput.InvokeRequired)
                    {
                        textBoxOutput.Invoke(new Action(() => textBoxOutput.AppendText(line + "\r\n")));
                    }
                    else
                    {
                        textBoxOutput.AppendText(line + "\r\n");
                    }
                };
                // Only the exit code is checked. The streamed lines are the user's only detail on
                // a failure.
                int installExitCode = await RunCommandWithRealtimeOutput("cmd.exe", "/c " + installArgs, appendOutput);
                
                if (installExitCode != 0)
                {
                    textBoxOutput.AppendText("clawdbot安装失败，请检查日志。\r\n");
                }
                else
                {
                    textBoxOutput.AppendText("clawdbot安装完成。\r\n");
                    
                    // Get npm prefix and add to PATH for the current session
                    string prefix = (await RunCommandAndGetOutput("cmd.exe", "/c npm config get prefix")).Trim();
                    // The npm global prefix is where globally installed command shims are placed.
                    // It is put at the front of this process's Path so the onboarding console
                    // started below inherits it.
                    if (!string.IsNullOrEmpty(prefix))
                    {
                        string envPath = Environment.GetEnvironmentVariable("Path", EnvironmentVariableTarget.Process);
                        if (!envPath.Contains(prefix))
                        {
                            Environment.SetEnvironmentVariable("Path", prefix + ";" + envPath, EnvironmentVariableTarget.Process);
                            textBoxOutput.AppendText($"已将 '{prefix}' 添加到PATH中。\r\n");
                        }
                    }
                    else
                    {
                        textBoxOutput.AppendText("警告: 无法获取npm全局路径，下一步可能失败。\r\n");
                    }
                    
                    textBoxOutput.AppendText("正在启动onboard程序，请在新弹出的窗口中完成操作...\r\n");
                    
                    try
                    {
                        // The /k switch keeps the new console open after the command ends so the
                        // user can work in it. The process is not awaited, so the re-check below
                        // runs right away.
                        Process.Start("cmd.exe", "/k openclaw onboard");
                    }
                    catch (Exception ex)
                    {
                        textBoxOutput.AppendText($"启动 'openclaw onboard' 失败: {ex.Message}\r\n");
                    }
                }

                await CheckClawdbotInstallation();
            }
            catch (Exception ex)
            {
                // This catch also covers a Git or Node.js download failure and a refused elevation
                // prompt, since those errors are rethrown at their awaits.
                textBoxOutput.AppendText("安装过程中发生错误: " + ex.Message + "\r\n");
            }
            finally
            {
                // Runs on every exit path, including the early return and exceptions, so the
                // button ends enabled whatever CheckClawdbotInstallation set.
                this.buttonInstallClawdbot.Enabled = true;
            }
        }

        /// <summary>
        /// Three steps, each run through cmd.exe: clone or pull, npm install, then openclaw plugins
        /// install -l from the repository folder. A non-zero exit code stops the sequence and
        /// re-enables the button. The folder is resolved against the current working directory.
        /// </summary>
        private async void buttonInstallDingTalk_Click(object sender, EventArgs e)
        {
            this.buttonInstallDingTalk.Enabled = false;
            textBoxOutput.AppendText("正在安装/更新钉钉插件...\r\n");

            Action<string> appendOutput = (line) => {
                if (textBoxOutput.InvokeRequired)
                {
                    textBoxOutput.Invoke(new Action(() => textBoxOutput.AppendText(line + "\r\n")));
                }
                else
                {
                    textBoxOutput.AppendText(line + "\r\n");
                }
            };

            string repoDir = "openclaw-channel-dingtalk";
            string repoUrl = "https://gitee.com/example-user/openclaw-channel-dingtalk.git";
            int result;

            // Clone or Pull
            if (Directory.Exists(repoDir))
            {
                textBoxOutput.AppendText("目录已存在，正在更新代码...\r\n");
                // The && makes git pull run only if the cd succeeded, and the cd affects only this
                // cmd.exe instance.
                string pullArgs = $"cd {repoDir} && git pull";
                result = await RunCommandWithRealtimeOutput("cmd.exe", "/c " + pullArgs, appendOutput);
            }
            else
            {
                textBoxOutput.AppendText("目录不存在，正在克隆仓库...\r\n");
                string cloneArgs = $"git clone {repoUrl}";
                result = await RunCommandWithRealtimeOutput("cmd.exe", "/c " + cloneArgs, appendOutput);
            }

            if (result != 0)
            {
                textBoxOutput.AppendText("克隆/更新钉钉插件仓库失败，请检查日志。\r\n");
                this.buttonInstallDingTalk.Enabled = true;
                return;
            }

            // Install dependencies
            string installArgs = $"cd {repoDir} && npm install --registry=https://registry.npmmirror.com";
            result = await RunCommandWithRealtimeOutput("cmd.exe", "/c " + installArgs, appendOutput);
            if (result != 0)
            {
                textBoxOutput.AppendText("安装钉钉插件依赖失败，请检查日志。\r\n");
                this.buttonInstallDingTalk.Enabled = true;
                return;
            }

            // Local install
            string localInstallArgs = $"cd {repoDir} && openclaw plugins install -l .";
            result = await RunCommandWithRealtimeOutput("cmd.exe", "/c " + localInstallArgs, appendOutput);

            if (result != 0)
            {
                textBoxOutput.AppendText("本地安装钉钉插件失败，请检查日志。\r\n");
            }
            else
            {
                textBoxOutput.AppendText("钉钉插件安装/更新成功。\r\n");
            }
            
            this.buttonInstallDingTalk.Enabled = true;
        }

        /// <summary>
        /// Same clone-or-pull, dependency install and local register sequence as the handler above,
        /// applied to a different repository and folder.
        /// </summary>
        private async void buttonInstallFeishu_Click(object sender, EventArgs e)
        {
            this.buttonInstallFeishu.Enabled = false;
            textBoxOutput.AppendText("正在安装/更新飞书插件...\r\n");

            Action<string> appendOutput = (line) => {
                if (textBoxOutput.InvokeRequired)
                {
                    textBoxOutput.Invoke(new Action(() => textBoxOutput.AppendText(line + "\r\n")));
                }
                else
                {
                    textBoxOutput.AppendText(line + "\r\n");
                }
            };

            string repoDir = "clawdbot-feishu";
            string repoUrl = "https://gitee.com/example-user/clawdbot-feishu.git";
            int result;

            // Clone or Pull
            if (Directory.Exists(repoDir))
            {
                textBoxOutput.AppendText("目录已存在，正在更新代码...\r\n");
                string pullArgs = $"cd {repoDir} && git pull";
                result = await RunCommandWithRealtimeOutput("cmd.exe", "/c " + pullArgs, appendOutput);
            }
            else
            {
                textBoxOutput.AppendText("目录不存在，正在克隆仓库...\r\n");
                string cloneArgs = $"git clone {repoUrl}";
                result = await RunCommandWithRealtimeOutput("cmd.exe", "/c " + cloneArgs, appendOutput);
            }

            if (result != 0)
            {
                textBoxOutput.AppendText("克隆/更新飞书插件仓库失败，请检查日志。\r\n");
                this.buttonInstallFeishu.Enabled = true;
                return;
            }

            // Install dependencies
            string installArgs = $"cd {repoDir} && npm install --registry=https://registry.npmmirror.com";
            result = await RunCommandWithRealtimeOutput("cmd.exe", "/c " + installArgs, appendOutput);
            if (result != 0)
            {
                textBoxOutput.AppendText("安装飞书插件依赖失败，请检查日志。\r\n");
                this.buttonInstallFeishu.Enabled = true;
                return;
            }

            // Local install
            string localInstallArgs = $"cd {repoDir} && openclaw plugins install -l .";
            result = await RunCommandWithRealtimeOutput("cmd.exe", "/c " + localInstallArgs, appendOutput);

            if (result != 0)
            {
                textBoxOutput.AppendText("本地安装飞书插件失败，请检查日志。\r\n");
            }
            else
            {
                textBoxOutput.AppendText("飞书插件安装/更新成功。\r\n");
            }
            
            this.buttonInstallFeishu.Enabled = true;
        }

        private void linkLabelTitle_Click(object sender, EventArgs e)
        {
            try
            {
                // UseShellExecute is set so the operating system opens the address with the
                // default handler. Without it, starting a URL as a file name fails.
                Process.Start(new ProcessStartInfo("https://plugin.example") { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                textBoxOutput.AppendText($"无法打开链接: {ex.Message}\r\n");
            }
        }

        private void buttonStartService_Click(object sender, EventArgs e)
        {
            textBoxOutput.AppendText("正在启动服务 'openclaw gateway --port 18789'...\r\n");
            try
            {
                // The gateway runs in its own console window on the fixed port 18789. The window
                // is not tracked, so closing it is the only way to stop the service from here.
                Process.Start("cmd.exe", "/k openclaw gateway --port 18789");
            }
            catch (Exception ex)
            {
                textBoxOutput.AppendText("启动服务失败: " + ex.Message + "\r\n");
            }
        }

        /// <summary>
        /// Installers update the stored user and machine Path, but a running process keeps its
        /// start-time copy. This merges the process, user and machine values into the process Path
        /// so child processes started afterwards can find new tools.
        /// </summary>
        private void RefreshEnvironmentVariables()
        {
            textBoxOutput.AppendText("正在刷新环境变量...\r\n");
            try
            {
                string userPath = Environment.GetEnvironmentVariable("Path", EnvironmentVariableTarget.User) ?? string.Empty;
                string machinePath = Environment.GetEnvironmentVariable("Path", EnvironmentVariableTarget.Machine) ?? string.Empty;
                
                var paths = (Environment.GetEnvironmentVariable("Path", EnvironmentVariableTarget.Process) ?? string.Empty).Split(';').ToList();
                paths.AddRange(userPath.Split(';'));
                paths.AddRange(machinePath.Split(';'));

                // Explicitly add Git paths to ensure they are found during this session
                paths.Add(@"C:\Program Files\Git\bin");
                // The default Git install folders are appended even if they do not exist, covering
                // the case where the stored Path has not been updated yet.
                paths.Add(@"C:\Program Files\Git\cmd");

                // Distinct compares entries exactly, so "C:\Git\cmd" and "c:\git\cmd" are both
                // kept. Empty pieces, such as those left by a trailing ";", are dropped.
                Environment.SetEnvironmentVariable("Path", string.Join(";", paths.Distinct().Where(p => !string.IsNullOrWhiteSpace(p))), EnvironmentVariableTarget.Process);
                textBoxOutput.AppendText("环境变量已刷新。\r\n");
            }
            catch (Exception ex)
            {
                textBoxOutput.AppendText("刷新环境变量失败: " + ex.Message + "\r\n");
            }
        }

        /// <summary>
        /// Starting through the shell with the "runas" verb shows the elevation prompt. Declining
        /// it makes Start throw, and that error is passed to the awaiting caller. The task
        /// completes when the installer exits, and its exit code is not examined.
        /// </summary>
        private Task RunInstallerSilently(string command, string args)
        {
            var tcs = new TaskCompletionSource<object>();
            var startInfo = new ProcessStartInfo
            {
                FileName = command,
                Arguments = args,
                UseShellExecute = true, // Needed for 'runas'
                Verb = "runas" // Request elevation
            };

            var process = new Process { StartInfo = startInfo };
            process.EnableRaisingEvents = true;
            process.Exited += (s, e) =>
            {
                tcs.SetResult(null);
                process.Dispose();
            };

            try
            {
                process.Start();
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }

            return tcs.Task;
        }

        /// <summary>
        /// Returns stdout followed by stderr as one string. If the process cannot start, for
        /// example because the program is not on the Path, an empty string is returned, which
        /// callers treat as not installed.
        /// </summary>
        private Task<string> RunCommandAndGetOutput(string command, string args)
        {
            return Task.Run(() =>
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = command,
                    Arguments = args,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                using (var process = new Process { StartInfo = startInfo })
                {
                    try
                    {
                        process.Start();
                        string output = process.StandardOutput.ReadToEnd();
                        string error = process.StandardError.ReadToEnd();
                        process.WaitForExit();
                        return output + error;
                    }
                    catch (Exception)
                    {
                        return string.Empty;
                    }
                }
            });
        }

        /// <summary>
        /// Streams each stdout and stderr line to onOutput as it arrives and completes with the
        /// exit code. It completes with -1 if the process cannot start.
        /// </summary>
        private Task<int> RunCommandWithRealtimeOutput(string command, string args, Action<string> onOutput)
        {
            var tcs = new TaskCompletionSource<int>();
            var process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = command,
                    Arguments = args,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                },
                EnableRaisingEvents = true
            };
            process.OutputDataReceived += (s, e) =>
            {
                // A null Data value marks the end of a stream, not a real line.
                if (e.Data != null)
                {
                    onOutput(e.Data);
                }
            };
            process.ErrorDataReceived += (s, e) =>
            {
                if (e.Data != null)
                {
                    onOutput(e.Data);
                }
            };
            process.Exited += (s, e) =>
            {
                // The parameterless WaitForExit also waits for the redirected streams to drain, so
                // every line has reached onOutput before the exit code is reported.
                process.WaitForExit();
                tcs.SetResult(process.ExitCode);
                process.Dispose();
            };
            try
            {
                process.Start();
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }
            catch (Exception ex)
            {
                onOutput($"Failed to start command: {ex.Message}");
                tcs.SetResult(-1);
            }
            return tcs.Task;
        }

        /// <summary>
        /// Progress events move the bar from 0 to 100, and the completed event resets it to 0. A
        /// failed download is reported in the text box and is also thrown by the awaited task to
        /// the caller.
        /// </summary>
        private async Task DownloadFile(string url, string filePath)
        {
            using (var client = new WebClient())
            {
                client.DownloadProgressChanged += (s, e) =>
                {
                    progressBar.Value = e.ProgressPercentage;
                };
                client.DownloadFileCompleted += (s, e) =>
                {
                    progressBar.Value = 0;
                    if (e.Error != null)
                    {
                        textBoxOutput.AppendText($"下载文件时出错: {e.Error.Message}\r\n");
                    }
                };
                await client.DownloadFileTaskAsync(new Uri(url), filePath);
            }
        }
    }
}
