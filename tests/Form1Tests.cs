/*
 * Tests Form1 through its real event handlers, with commands on PATH resolved from a stubs folder.
 * Each test instance makes its own temp folder and uses it as both working directory and HOME. The
 * constructor and Dispose save and restore the process-wide settings. A test opens the form, waits
 * for the load-time check to write to textBoxOutput, clicks buttons, and asserts on the text each
 * click appended. Some tests also read files under .openclaw-stub in that folder as a record of
 * calls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The tests change the process's PATH, HOME and working folder, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace clawdbot_installer.Tests
{
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// Found once per test run by walking up from the assembly's folder; see FindStubsDir.
        /// </summary>
        private static readonly string StubsDir = FindStubsDir();

        /// <summary>
        /// Field initializers run before the constructor body, so these capture the values before
        /// the constructor changes them; Dispose puts them back.
        /// </summary>
        private readonly string originalPath = Environment.GetEnvironmentVariable("PATH");
        private readonly string originalHome = Environment.GetEnvironmentVariable("HOME");
        private readonly string originalDirectory = Environment.CurrentDirectory;
        /// <summary>
        /// Only one test sets this, but every Dispose restores it, so no later test sees that
        /// test's redirect.
        /// </summary>
        private readonly string originalGitConfigKey = Environment.GetEnvironmentVariable("GIT_CONFIG_KEY_0");
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each test instance gets its own
        /// folder name.
        /// </summary>
        private readonly string workDir = Path.Combine(Path.GetTempPath(), "clawdbot-installer-test-" + Guid.NewGuid().ToString("N"));
        private Form1 form;

        public Form1Tests()
        {
            Directory.CreateDirectory(workDir);
            Environment.CurrentDirectory = workDir;
            Environment.SetEnvironmentVariable("HOME", workDir);
            // ":" is the Unix PATH separator; putting StubsDir first makes its commands win over
            // same-named ones later on PATH.
            Environment.SetEnvironmentVariable("PATH", StubsDir + ":" + originalPath);
        }

        public void Dispose()
        {
            // form stays null in a test that never called OpenForm, hence the null check.
            form?.Dispose();
            Environment.CurrentDirectory = originalDirectory;
            Environment.SetEnvironmentVariable("HOME", originalHome);
            Environment.SetEnvironmentVariable("PATH", originalPath);
            Environment.SetEnvironmentVariable("GIT_CONFIG_KEY_0", originalGitConfigKey);
            // Runs last, after the working directory has been moved back out of workDir.
            Directory.Delete(workDir, true);
        }

        [Fact]
        public void Load_WithOpenclaw_ShowsVersionAndEnablesPluginButtons()
        {
            OpenForm();

            Assert.Contains("clawdbot已安装。版本: 2026.", Output);
            Assert.False(Find<Button>("buttonInstallClawdbot").Enabled);
            Assert.True(Find<Button>("buttonInstallDingTalk").Enabled);
            Assert.True(Find<Button>("buttonInstallFeishu").Enabled);
            Assert.True(Find<Button>("buttonStartService").Enabled);
        }

        [Fact]
        public void Load_WithoutOpenclaw_ShowsNotInstalledAndEnablesOnlyInstall()
        {
            HideOpenclaw();
            OpenForm();

            Assert.Contains("clawdbot未安装。\r\n", Output);
            Assert.True(Find<Button>("buttonInstallClawdbot").Enabled);
            Assert.False(Find<Button>("buttonInstallDingTalk").Enabled);
            Assert.False(Find<Button>("buttonInstallFeishu").Enabled);
            Assert.False(Find<Button>("buttonStartService").Enabled);
        }

        [Fact]
        public void InstallClawdbot_WithOldNode_ReportsFailedDownloadAndReenablesButton()
        {
            HideOpenclaw();
            OpenForm();

            // Click returns only the text this click added, not the load-time check message.
            string output = Click("buttonInstallClawdbot");

            Assert.Contains("检测到Git版本: git version", output);
            Assert.Contains("检测到Node.js版本: v", output);
            Assert.Contains("Node.js版本低于22，正在下载新版本...\r\n", output);
            Assert.Contains("安装过程中发生错误: ", output);
            // The download fails, so the completion line must never appear.
            Assert.DoesNotContain("新版Node.js下载完成", output);
            Assert.True(Find<Button>("buttonInstallClawdbot").Enabled);
        }

        [Fact]
        public void InstallDingTalk_ClonesThenPulls_AndLinksPlugin()
        {
            OpenForm();

            string output = Click("buttonInstallDingTalk");

            Assert.Contains("目录不存在，正在克隆仓库...\r\n", output);
            Assert.EndsWith("钉钉插件安装/更新成功。\r\n", output);
            Assert.True(File.Exists(Path.Combine(workDir, "openclaw-channel-dingtalk", "package.json")));
            Assert.Contains(Path.Combine(workDir, "openclaw-channel-dingtalk"), LinkedPlugins());

            // The plugin folder now exists from the first click, so this click takes the update
            // branch instead of cloning.
            output = Click("buttonInstallDingTalk");

            Assert.Contains("目录已存在，正在更新代码...\r\n", output);
            // npm's last line, printed just before it exits, still reaches the box.
            Assert.Contains("found 0 vulnerabilities\r\n", output);
            Assert.EndsWith("钉钉插件安装/更新成功。\r\n", output);
        }

        [Fact]
        public void InstallFeishu_ClonesAndLinksPlugin()
        {
            OpenForm();

            string output = Click("buttonInstallFeishu");

            Assert.EndsWith("飞书插件安装/更新成功。\r\n", output);
            Assert.Contains(Path.Combine(workDir, "clawdbot-feishu"), LinkedPlugins());
        }

        [Fact]
        public void InstallDingTalk_WithUnreachableRepository_ReportsCloneFailure()
        {
            string emptyRepos = Directory.CreateDirectory(Path.Combine(workDir, "no-repos")).FullName;
            // stubs/env points the plugins' URLs at its repositories; here they go to a folder that holds none.
            Environment.SetEnvironmentVariable("GIT_CONFIG_KEY_0", "url." + emptyRepos + "/.insteadOf");
            OpenForm();

            string output = Click("buttonInstallDingTalk");

            Assert.EndsWith("克隆/更新钉钉插件仓库失败，请检查日志。\r\n", output);
            Assert.True(Find<Button>("buttonInstallDingTalk").Enabled);
        }

        [Fact]
        public void StartService_StartsGatewayOnPort18789()
        {
            OpenForm();

            string output = Click("buttonStartService");

            Assert.Contains("正在启动服务 'openclaw gateway --port 18789'...\r\n", output);
            string record = Path.Combine(workDir, ".openclaw-stub", "gateway");
            // The gateway's record may appear after the button is enabled again, so this polls for
            // the file rather than relying on Click.
            WaitUntil(() => File.Exists(record) && File.ReadAllText(record).Contains("gateway --port 18789"));
            Assert.Contains("gateway --port 18789", File.ReadAllText(record));
        }

        [Fact]
        public void TitleClick_ReachesLinkHandler()
        {
            OpenForm();

            var title = Find<Label>("linkLabelTitle");
            // OnClick is protected, and Label has no PerformClick, so reflection raises Click as a
            // user click would.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(title, new object[] { EventArgs.Empty });

            // On Windows the browser opens; Mono's shell-execute never hands a URL to xdg-open, so it fails here.
            Assert.Contains("无法打开链接: ", Output);
        }

        private string Output
        {
            get { return Find<TextBox>("textBoxOutput").Text; }
        }

        private string LinkedPlugins()
        {
            return File.ReadAllText(Path.Combine(workDir, ".openclaw-stub", "linked-plugins"));
        }

        private T Find<T>(string name) where T : Control
        {
            // Searches nested containers too (second argument true); throws
            // IndexOutOfRangeException if no control has that name.
            return (T)form.Controls.Find(name, true)[0];
        }

        // Opens the form as the program does and waits for the check that runs on load.
        private void OpenForm()
        {
            form = new Form1();
            form.Show();
            // The load check writes its result after Show returns, so this polls for either
            // message.
            WaitUntil(() => Output.Contains("clawdbot已安装。") || Output.Contains("clawdbot未安装。"));
        }

        // Clicks a button and waits until the job enables it again; returns what the job printed.
        private string Click(string buttonName)
        {
            var button = Find<Button>(buttonName);
            // The output length before the click marks where this job's text starts; the Substring
            // below relies on the box only being appended to.
            int start = Output.Length;
            button.PerformClick();
            WaitUntil(() => button.Enabled);
            return Output.Substring(start);
        }

        private static void WaitUntil(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            // Stops after 60 seconds without throwing; on timeout the caller's assertions fail
            // instead.
            while (!done() && watch.Elapsed < TimeSpan.FromSeconds(60))
            {
                // Processes pending window messages so the form's updates to its controls run
                // while this thread waits.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        // Leaves cmd.exe reachable but not openclaw: the commands then fail as on a machine without clawdbot.
        private void HideOpenclaw()
        {
            string binDir = Path.Combine(workDir, "bin");
            Directory.CreateDirectory(binDir);
            // cmd.exe is copied alone, so this folder holds no openclaw.
            File.Copy(Path.Combine(StubsDir, "cmd.exe"), Path.Combine(binDir, "cmd.exe"));
            // Replaces PATH entirely: StubsDir and the original entries are dropped, leaving
            // binDir and the two system folders.
            Environment.SetEnvironmentVariable("PATH", binDir + ":/usr/bin:/bin");
        }

        private static string FindStubsDir()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Climbs one parent per pass; if no ancestor holds a stubs folder, dir becomes null at
            // the root and the next check throws.
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
            {
                dir = dir.Parent;
            }
            return Path.Combine(dir.FullName, "stubs");
        }
    }
}
