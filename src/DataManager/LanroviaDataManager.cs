/*
 * Keeps one process-wide store of songs, playlists, motions, motion packs, models, stages and play
 * history, and loads songs on a background thread. Callers get the store through GetManager,
 * change it through its add and remove methods, and listen to SongObjectChanged and
 * MotionPackChanged, which fire after song, playlist or motion pack changes. InitializeLoader must
 * run before AddLoadTask, LoadTasks or ExitLoader, because it creates the worker whose queue and
 * wake signal those members use. The worker turns each queued task into a playable object and
 * reports progress through the LoadStarted, LoadFinishing, LoadFinished and LoadFinished2 events.
 * SavePlaylistInformation writes playlists and changed playable objects back to their own files.
 */
using Lanrovia.Common.CommonFormats;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.Model;
using Lanrovia.Common.Song;
using Lanrovia.Common.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Lanrovia.Common.DataManager
{
    public class LanroviaDataManager
    {
        /// <summary>
        /// Holds the single instance. It stays null until GetManager is first called.
        /// </summary>
        private static LanroviaDataManager manager;

        public static LanroviaDataManager GetManager()
        {
            if (manager == null)
            {
                manager = new LanroviaDataManager();
            }

            return manager;
        }

        /// <summary>
        /// 曲関連のオブジェクトが変更された
        /// </summary>
        public event EventHandler SongObjectChanged;

        /// <summary>
        /// プレイリストの内容が変更された事を通知する
        /// </summary>
        /// <param name="pl">プレイリスト</param>
        internal void NotifyPlayListConntentChanged(LanroviaPlayList pl)
        {
            // The pl argument is not read. Every playlist content change raises the same
            // SongObjectChanged with empty args, so handlers must read the lists again themselves.
            if (SongObjectChanged != null)
            {
                SongObjectChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// モーションパックが変更された
        /// </summary>
        public event EventHandler MotionPackChanged;

        /// <summary>
        /// モーションパックが変更された事を通知する
        /// </summary>
        internal void NotifyMotionPackChanged()
        {
            if (MotionPackChanged != null)
            {
                MotionPackChanged(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Private, so that instances come only from GetManager.
        /// </summary>
        private LanroviaDataManager()
        {
        }

        #region 保存対象
        //プレイブル
        private List<LanroviaPlayableObject> playableObjectList = new List<LanroviaPlayableObject>();

        /// <summary>
        /// プレイブルなオブジェクトのリスト
        /// </summary>
        public IEnumerable<LanroviaPlayableObject> PlayableObjectList
        {
            get
            {
                // Returns the live list, so callers see later changes. Adding or removing through
                // the manager while a caller enumerates this makes the List enumerator throw
                // InvalidOperationException.
                return playableObjectList;
            }
        }



        //プレイリスト
        private List<LanroviaPlayList> playLists = new List<LanroviaPlayList>();
        /// <summary>
        /// プレイリスト一覧
        /// </summary>
        public IEnumerable<LanroviaPlayList> PlayLists
        {
            get
            {
                return playLists;
            }
        }

        /// <summary>
        /// プレイリスト数
        /// </summary>
        public int PlayListCount
        {
            get
            {
                return playLists.Count;
            }
        }

        /// <summary>
        /// プレイリスト取得
        /// </summary>
        /// <param name="index">プレイリストのインデックス</param>
        /// <returns>プレイリスト</returns>
        public LanroviaPlayList GetPlayList(int index)
        {
            // Throws ArgumentOutOfRangeException for an index outside 0..PlayListCount-1. The
            // other index-based getters behave the same for their own lists.
            return playLists[index];
        }


        /// <summary>
        /// 保存モーション
        /// </summary>
        //モーション
        private List<IDanceMotion> motionList = new List<IDanceMotion>();

        /// <summary>
        /// モーション一覧
        /// </summary>
        public IEnumerable<IDanceMotion> MotionList
        {
            get
            {
                return motionList;
            }
        }

        /// <summary>
        /// モーション数
        /// </summary>
        public int MotionCount
        {
            get
            {
                return motionList.Count;
            }
        }

        /// <summary>
        /// モーション取得
        /// </summary>
        /// <param name="index">モーションのインデックス</param>
        /// <returns>モーション</returns>
        public IDanceMotion GeMotion(int index)
        {
            return motionList[index];
        }


        /// <summary>
        /// モーションパック関連
        /// </summary>
        private List<MotionPack> motionPackList = new List<MotionPack>();

        /// <summary>
        /// モーション一覧
        /// </summary>
        public IEnumerable<MotionPack> MotionPacks
        {
            get
            {
                return motionPackList;
            }
        }

        /// <summary>
        /// モーション数
        /// </summary>
        public int MotionPackCount
        {
            get
            {
                return motionPackList.Count;
            }
        }

        /// <summary>
        /// モーション取得
        /// </summary>
        /// <param name="index">モーションのインデックス</param>
        /// <returns>モーション</returns>
        public MotionPack GeMotionPack(int index)
        {
            return motionPackList[index];
        }

        /// <summary>
        /// モデル関連
        /// </summary>
        private List<IDanceModel> modelList = new List<IDanceModel>();

        /// <summary>
        /// モデル一覧
        /// </summary>
        public IEnumerable<IDanceModel> ModelList
        {
            get
            {
                return modelList;
            }
        }

        /// <summary>
        /// モデル数
        /// </summary>
        public int ModelListCount
        {
            get
            {
                return modelList.Count;
            }
        }

        /// <summary>
        /// モデル取得
        /// </summary>
        /// <param name="index">リストのインデックス</param>
        /// <returns>モデル</returns>
        public IDanceModel GetModel(int index)
        {
            return modelList[index];
        }



        /// <summary>
        /// 曲情報データ一覧
        /// </summary>
        private List<SongInformation> siList = new List<SongInformation>();

        /// <summary>
        /// 曲情報リスト
        /// </summary>
        public IEnumerable<SongInformation> SongInformationList
        {
            get
            {
                return siList;
            }
        }

        /// <summary>
        /// 曲情報数
        /// </summary>
        public int SongInformationCount
        {
            get
            {
                return siList.Count;
            }
        }

        /// <summary>
        /// 曲情報取得
        /// </summary>
        /// <param name="index">曲情報のインデックス</param>
        /// <returns>曲情報</returns>
        public SongInformation GetSongInformation(int index)
        {
            return siList[index];
        }




        /// <summary>
        /// ステージのリスト
        /// </summary>
        private List<AbstractStageModel> stageList = new List<AbstractStageModel>();

        /// <summary>
        /// ステージデータ一覧
        /// </summary>
        public IEnumerable<AbstractStageModel> StageList
        {
            get
            {
                return stageList;
            }
        }

        /// <summary>
        /// ステージデータ数
        /// </summary>
        public int StageCount
        {
            get
            {
                return stageList.Count;
            }
        }

        /// <summary>
        /// ステージデータ取得
        /// </summary>
        /// <param name="index">ステージデータのインデックス</param>
        /// <returns>ステージデータ</returns>
        public AbstractStageModel GetStage(int index)
        {
            return stageList[index];
        }

        /// <summary>
        /// 履歴データ一覧
        /// </summary>
        private List<PlayHistory> historyList = new List<PlayHistory>();

        /// <summary>
        /// 履歴リスト
        /// </summary>
        public IEnumerable<PlayHistory> PlayHistoryList
        {
            get
            {
                return historyList;
            }
        }

        /// <summary>
        /// 履歴数
        /// </summary>
        public int PlayHistoryCount
        {
            get
            {
                return historyList.Count;
            }
        }

        /// <summary>
        /// 履歴取得
        /// </summary>
        /// <param name="index">履歴のインデックス</param>
        /// <returns>履歴</returns>
        public PlayHistory GetPlayHistory(int index)
        {
            return historyList[index];
        }

        /// <summary>
        /// 履歴を登録
        /// </summary>
        /// <param name="ph">履歴</param>
        public void AddPlayHistory(PlayHistory ph)
        {
            // Locks on the list itself, and ClearPlayHistory takes the same lock, so an add and a
            // clear never interleave.
            lock (historyList)
            {
                historyList.Add(ph);
            }

        }
        /// <summary>
        /// 履歴を削除
        /// </summary>
        public void ClearPlayHistory()
        {
            lock (historyList)
            {
                historyList.Clear();
            }

        }
        #endregion

        //////////////////////////////////////////////////////////////////////////////////////////////
        public MotionPack GetMotionPack(string name, MchaLanguageID langId)
        {
            MotionPack mp = null;

            // Scans the whole list without stopping. When several packs share the name in that
            // language, the last one wins. Returns null when none match.
            foreach (MotionPack p in motionPackList)
            {
                if (p.GetPackName(langId).Equals(name))
                {
                    mp = p;
                }
            }

            return mp;
        }



        public IDanceMotionLeaf GetLeaf(string name)
        {
            IDanceMotionLeaf item = null;
            // Compares the raw Name, and the last match wins. A matching motion that is not an
            // IDanceMotionLeaf gives null through the as cast, even if an earlier leaf matched.
            foreach (IDanceMotion motion in motionList)
            {
                if (motion.Name.Equals(name))
                {
                    item = motion as IDanceMotionLeaf;
                }
            }

            return item;
        }


        public IDanceMotionLeaf GetLeafByRepName(String name, MchaLanguageID lang)
        {
            IDanceMotionLeaf item = null;
            foreach (IDanceMotion motion in motionList)
            {
                // Only leaves are checked, since the representative name comes from
                // IDanceMotionLeaf. string.Equals accepts null on either side. As in GetLeaf, the
                // last match is returned.
                if (motion is IDanceMotionLeaf)
                {
                    if (string.Equals(((IDanceMotionLeaf)motion).GetRepresentName(lang), name))
                    {
                        item = motion as IDanceMotionLeaf;
                    }
                }
            }
            return item;
        }
        /// <summary>
        /// プレイブルオブジェクトを追加する
        /// </summary>
        /// <param name="mpo">プレイブルオブジェクト</param>
        /// <returns></returns>
        public bool AddPlayableObject(LanroviaPlayableObject mpo)
        {
            // There is no duplicate check, so adding the same object twice lists it twice. The
            // result is always true.
            playableObjectList.Add(mpo);


            //登録された事を通知
            if (SongObjectChanged != null)
            {
                SongObjectChanged(this, EventArgs.Empty);
            }

            return true;
        }

        /// <summary>
        /// プレイブルオブジェクトを削除する
        /// </summary>
        /// <param name="mpo">プレイブルオブジェクト</param>
        /// <returns>成功したらtrue</returns>
        public bool RemovePlayableObject(LanroviaPlayableObject mpo)
        {
            // Files are touched only when the object was really in the list. Otherwise nothing is
            // deleted and false is returned.
            if (playableObjectList.Remove(mpo))
            {
                // A failure to delete the song information file is logged and does not stop the
                // rest of the removal.
                try
                {
                    System.IO.File.Delete(mpo.SongInformation.SavedFileName);

                }
                catch (Exception ex)
                {

                    LanroviaErrorManager.WriteError("", ex);

                }

                System.IO.File.Delete(mpo.SavedFileName);
                // The song information is also dropped from siList and from every playlist, so no
                // list keeps the removed song.
                siList.Remove(mpo.SongInformation);
                //プレイリストからも消す
                foreach (LanroviaPlayList pl in playLists)
                {
                    pl.RemovePlayableObject(mpo);
                }

                //登録された事を通知
                if (SongObjectChanged != null)
                {
                    SongObjectChanged(this, EventArgs.Empty);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// プレイブルオブジェクトをソートする
        /// </summary>
        /// <param name="comparison">比較デリゲート</param>
        public void SortPlayableObject(Comparison<LanroviaPlayableObject> comparison)
        {
            // List.Sort is not stable, so objects that compare equal may change order between
            // sorts.
            playableObjectList.Sort(comparison);
            //登録された事を通知
            if (SongObjectChanged != null)
            {
                SongObjectChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 曲情報を保存する
        /// </summary>
        /// <param name="si">曲情報</param>
        /// <returns>成功したらtrue</returns>
        public bool AddSongInformation(SongInformation si)
        {
            // As with playable objects, the same information can be added twice. The result is
            // always true.
            siList.Add(si);

            //登録された事を通知
            if (SongObjectChanged != null)
            {
                SongObjectChanged(this, EventArgs.Empty);
            }
            return true;
        }

        public bool RemoveSongInformation(SongInformation si)
        {
            // Notifies even when si was not in the list. The return value tells whether it was
            // removed.
            var remove = siList.Remove(si);

            //変更を通知
            if (SongObjectChanged != null)
            {
                SongObjectChanged(this, EventArgs.Empty);
            }
            return remove;
        }

        /// <summary>
        /// プレイリストを追加
        /// </summary>
        /// <param name="pl">プレイリスト</param>
        public void AddPlayList(LanroviaPlayList pl)
        {
            playLists.Add(pl);

            //登録された事を通知
            if (SongObjectChanged != null)
            {
                SongObjectChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// プレイリストを削除
        /// </summary>
        /// <param name="pl">プレイリスト</param>
        /// <returns>成功フラグ</returns>
        public bool RemovePlayList(LanroviaPlayList pl)
        {
            // The playlist's file is deleted only when the list was registered and has a file
            // name. A list that was never saved is just dropped.
            if (playLists.Remove(pl))
            {
                if (!String.IsNullOrEmpty(pl.FileName))
                {
                    System.IO.File.Delete(pl.FileName);
                }
                //登録された事を通知
                if (SongObjectChanged != null)
                {
                    SongObjectChanged(this, EventArgs.Empty);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// モーションを追加
        /// </summary>
        /// <param name="motion"></param>
        public void AddMotion(IDanceMotion motion)
        {
            // Raises no event, unlike the song and playlist methods. AddModel and AddStage behave
            // the same way.
            motionList.Add(motion);
        }

        public bool AddMotionPack(MotionPack motionPack)
        {
            //同じファイル名のものはスキップする
            if (motionPackList.Exists(mp => mp.FileName.Equals(motionPack.FileName)))
            {
                return false;
            }

            motionPackList.Add(motionPack);
            //モーションパックに変更があった事を通知する
            NotifyMotionPackChanged();

            // Motions are added after MotionPackChanged has fired. Handlers therefore see the new
            // pack in MotionPacks before its motions appear in MotionList.
            foreach (IDanceMotionLeaf motion in motionPack.Motions)
            {
                AddMotion(motion);
            }

            return true;
        }

        /// <summary>
        /// モーションを削除
        /// </summary>
        /// <param name="motion"></param>
        private void removeMotion(IDanceMotion motion)
        {
            motionList.Remove(motion);
        }

        public void RemoveMotionPack(MotionPack motionPack)
        {
            // The pack removal and the event happen even if the pack was not registered. Its
            // motions leave motionList one by one only after the event has fired.
            motionPackList.Remove(motionPack);
            //モーションパックに変更があった事を通知する
            NotifyMotionPackChanged();

            foreach (IDanceMotionLeaf motion in motionPack.Motions)
            {
                removeMotion(motion);
            }
        }


        /// <summary>
        /// モデルを追加
        /// </summary>
        /// <param name="model">モデル</param>
        public void AddModel(IDanceModel model)
        {
            modelList.Add(model);
        }

        /// <summary>
        /// ステージモデルを追加
        /// </summary>
        /// <param name="stage">ステージモデル</param>
        public void AddStage(AbstractStageModel stage)
        {
            stageList.Add(stage);
        }


        /// <summary>
        /// Matches the exact path string with ordinal, case-sensitive comparison. A null musicFile
        /// throws NullReferenceException.
        /// </summary>
        public bool IsContainSameFileSongInformation(string musicFile)
        {
            foreach(SongInformation si in siList)
            {
                if (musicFile.Equals(si.MusicFileName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first playlist with exactly this name, or null. listName must not be null.
        /// </summary>
        public LanroviaPlayList GetPlayList(string listName)
        {
            foreach (LanroviaPlayList pl in this.PlayLists)
            {
                if (listName.Equals(pl.ListName))
                {
                    return pl;
                }
            }
            return null;
        }






        private LanroviaPlayList currentPlayList;

        /// <summary>
        /// カレントプレイリスト。Nullになることもある
        /// </summary>
        public LanroviaPlayList CurrentPlayList
        {
            get {
                return currentPlayList;
            }
            set
            {
                // Any assignment raises SongObjectChanged, including null or the same list again.
                currentPlayList = value;
                //登録された事を通知
                if (SongObjectChanged != null)
                {
                    SongObjectChanged(this, EventArgs.Empty);
                }

            }
        }


        public LanroviaPlayList CreateNewPlayList()
        {
            // Uses the localized default new-list text as the base name.
            return CreateNewPlayList(LanroviaUIResourceManager.GetText("新規リスト"));

        }

        public LanroviaPlayList CreateNewPlayList(String baseName)
        {
            string newName = "";
            
            // This is the same singleton as this instance, so the name check runs against
            // playLists.
            LanroviaDataManager manager = LanroviaDataManager.GetManager();
            bool duplicated = false;
            int count = 0;
            // Tries baseName, then baseName2, baseName3 and so on, until no registered playlist
            // has that name. For example, with lists named A and A2, passing A gives A3; there is
            // never an A1.
            do
            {
                count++;
                if (count == 1)
                {
                    newName = baseName;
                }
                else
                {
                    newName = baseName + count;
                }
                duplicated = false;
                foreach (LanroviaPlayList pl in manager.PlayLists)
                {
                    if (pl.ListName.Equals(newName))
                    {
                        duplicated = true;
                        break;
                    }
                }

            } while (duplicated);

            // The new list is only returned, not added to playLists. A caller must call
            // AddPlayList, or the next call picks the same name again.
            LanroviaPlayList playList = new LanroviaPlayList();
            playList.ListName = newName;

            return playList;
        }

        private Thread loadObjectThread;

        public void InitializeLoader()
        {
            // Must run before AddLoadTask, ExitLoader or LoadTasks, because all of them use
            // loadWorker.
            loadWorker = new LoadObjectWorker();

            // IsBackground is not set, so this is a foreground thread. It keeps the process alive
            // until ExitLoader ends its loop.
            loadObjectThread = new Thread(new ThreadStart(loadWorker.LoadTask));
            loadObjectThread.Start();

        }

        public void ExitLoader()
        {
            // Pending tasks are dropped first. Then the flag is cleared and the worker woken, so
            // its wait returns and the loop ends. A task already loading still finishes and raises
            // its events.
            lock (loadWorker.Tasks)
            {
                loadWorker.tasks.Clear();
            }
            loadWorker.isWorking = false;
            loadWorker.WakeUp();
        }

        public void AddLoadTask(SongLoadTask task)
        {
            // The task is queued under the list's lock and LoadTaskPosted fires on the caller's
            // thread. The wake-up comes last, so the worker always finds the task already queued.
            lock (loadWorker.Tasks)
            {
                loadWorker.Tasks.Add(task);
            }

            if (LoadTaskPosted != null)
            {
                LoadTaskPosted(this, new SongLoadedEventArgs(task, null));
            }


            loadWorker.WakeUp();
        }



        public event LanroviaPlayableObjectLoadFinishHandle LoadFinishing;
        public event LanroviaPlayableObjectLoadFinishHandle LoadFinished;
        public event EventHandler<SongLoadedEventArgs> LoadTaskPosted;
        public event EventHandler<SongLoadedEventArgs> LoadStarted;
        public event EventHandler<SongLoadedEventArgs> LoadFinished2;
        private LoadObjectWorker loadWorker;

        private List<SongInformation> addedSongs = new List<SongInformation>();
        /// <summary>
        /// Returns a copy made under the lock, because the worker thread adds to addedSongs while
        /// loading.
        /// </summary>
        public SongInformation[] AddedSongInformationList
        {
            get
            {
                lock (addedSongs)
                {
                    return addedSongs.ToArray();
                }
            }
        }

        public List<SongLoadTask> LoadTasks
        {
            get
            {
                // Returns the live queue, including the task now loading, which stays at index 0
                // until it finishes. Readers should lock this list as the worker does.
                return loadWorker.Tasks;
            }
        }


        private class LoadObjectWorker
        {


            /// <summary>
            /// FIFO queue shared by callers and the worker thread. Changes to it are made while
            /// holding a lock on this list.
            /// </summary>
            public List<SongLoadTask> tasks = new List<SongLoadTask>();

            public List<SongLoadTask> Tasks
            {
                get
                {
                    return tasks;
                }
            }
            /// <summary>
            /// Cleared by ExitLoader. The loop reads it only after a wake-up, so stopping also
            /// needs WakeUp.
            /// </summary>
            public bool isWorking = true;
            /// <summary>
            /// Auto-reset: each Set releases one WaitOne, and several Sets while nobody waits
            /// collapse into one. That is why the loop signals itself again after each task.
            /// </summary>
            private AutoResetEvent Signal = new AutoResetEvent(false);

            public void LoadTask()
            {

                while (isWorking)
                {
                    // Blocks until AddLoadTask, ExitLoader or the loop's own re-signal sets the
                    // event.
                    Signal.WaitOne();

                    SongLoadTask task = null;

                    lock (tasks)
                    {
                        if (tasks.Count > 0)
                        {
                            // The task is read but left at index 0 while it loads. It is removed
                            // only after its events have fired.
                            task = tasks[0];
                        }
                        else
                        {
                            // continue jumps to the isWorking check and then waits again, so an
                            // empty queue on wake-up is harmless.
                            continue;
                        }
                    }

                    if (task != null)
                    {
                        LanroviaDataManager manager = LanroviaDataManager.GetManager();

                        // Every event below is raised on this worker thread, and LoadStarted and
                        // LoadFinished2 get the worker, not the manager, as sender. UI handlers
                        // must marshal to their own thread.
                        if (manager.LoadStarted != null) { manager.LoadStarted(this, new SongLoadedEventArgs(task, null)); }

                        //プレイブルなオブジェクトを生成
                        SongInformation si = null;
                        try
                        {
                            // Any exception from the loader shows an error box on this thread, is
                            // logged and leaves si null. The task then still completes and is
                            // removed.
                            si = task.Load();
                        }
                        catch (Exception ex)
                        {
                            System.Windows.Forms.MessageBox.Show(LanroviaUIResourceManager.GetText("ファイルの解析に失敗しました。"), "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            si = null;
                            LanroviaErrorManager.WriteError("", ex);
                        }


                        LanroviaPlayableObject newMpo = null;

                        // A playable object is built only on success. On failure newMpo stays null
                        // and is still passed to LoadFinishing and LoadFinished, so handlers must
                        // accept null.
                        if (si != null)
                        {
                            newMpo = new LanroviaPlayableObject();
                            newMpo.SongInformation = si;
                            newMpo.AutoListAndPlay = task.AutoListAndPlay;
                            newMpo.AutoList = task.AutoList;
                            lock (manager.addedSongs)
                            {
                                manager.addedSongs.Add(si);
                            }
                        }

                        if (manager.LoadFinishing != null)
                        {
                            manager.LoadFinishing(newMpo);
                        }

                        // The object joins the task's playlist after LoadFinishing and before
                        // LoadFinished. LoadFinishing handlers therefore see it before it is
                        // listed.
                        if (newMpo != null && task.PlayList != null)
                        {
                            task.PlayList.AddPlayableObject(newMpo);
                        }

                        if (manager.LoadFinished != null) { manager.LoadFinished(newMpo); }
                        if (manager.LoadFinished2 != null) { manager.LoadFinished2(this, new SongLoadedEventArgs(task, newMpo)); }
                    }

                    // Removes the finished task and sets the signal again, so the next queued task
                    // runs without a new WakeUp. After the last task, the extra signal only leads
                    // to one empty pass.
                    lock (tasks)
                    {
                        if (tasks.Count > 0)
                        {
                            tasks.RemoveAt(0);
                            Signal.Set();
                        }
                    }

                }
            }

            public void WakeUp()
            {
                Signal.Set();
            }
        }

        /// <summary>
        /// Loads an OMM file synchronously on the caller's thread. It raises the same sequence as
        /// the worker: LoadStarted, LoadFinishing, playlist add, LoadFinished, LoadFinished2. Here
        /// the sender is the manager, not the worker.
        /// </summary>
        public void AddOmmFile(String fileName, LanroviaPlayList playList, bool isPlay, CTUtilCLR.CtCameraController camCtrl)
        {

            LanroviaDataManager manager = LanroviaDataManager.GetManager();
            LanroviaPlayableObject newMpo = null;
            // The task has no loader. It only carries the file name, playlist and play flag into
            // the event args and into the new object's flags.
            SongLoadTask slt = new SongLoadTask(fileName, null, playList, isPlay);
            if (manager.LoadStarted != null) { manager.LoadStarted(this, new SongLoadedEventArgs(slt, null)); }

            // Unlike the worker, this path catches no exceptions. An exception from CmOmmFile
            // reaches the caller, and no event after LoadStarted is raised.
            CmOmmFile omm = new CmOmmFile(fileName, camCtrl, true);
            newMpo = omm.CreateLanroviaPlayableObject();
            newMpo.AutoListAndPlay = slt.AutoListAndPlay;
            newMpo.AutoList = slt.AutoList;
            lock (manager.addedSongs)
            {
                manager.addedSongs.Add(newMpo.SongInformation);
            }
            if (manager.LoadFinishing != null) { manager.LoadFinishing(newMpo); }

            if (newMpo != null && playList != null)
            {
                playList.AddPlayableObject(newMpo);
            }

            if (manager.LoadFinished != null) { manager.LoadFinished(newMpo); }
            if (manager.LoadFinished2 != null) { manager.LoadFinished2(this, new SongLoadedEventArgs(slt, newMpo)); }

        }

        #region 保存関連
        /// <summary>
        /// Errors are caught separately for each playlist and each playable object, so one failed
        /// write is logged and the rest are still saved. The outer catch covers creating the
        /// directory and enumerating the lists.
        /// </summary>
        public static void SavePlaylistInformation(String musicFolder)
        {
            LanroviaDataManager manager = LanroviaDataManager.GetManager();
            try
            {

                // Only makes sure musicFolder exists. The files below are written to each object's
                // own FileName or SavedFileName path.
                if (!System.IO.Directory.Exists(musicFolder))
                {
                    System.IO.Directory.CreateDirectory(musicFolder);
                }


                foreach (LanroviaPlayList list in manager.PlayLists)
                {
                    // Playlists with no file name are skipped.
                    if (!String.IsNullOrEmpty(list.FileName))
                    {
                        try
                        {
                            // The StreamWriter overwrites the whole playlist file.
                            using (StreamWriter writer = new StreamWriter(list.FileName))
                            {
                                list.SaveToFile(writer);
                            }
                        }
                        catch (Exception ex)
                        {
                            LanroviaErrorManager.WriteError("", ex);
                        }
                    }
                }

                foreach (LanroviaPlayableObject mpo in manager.PlayableObjectList)
                {
                    try
                    {
                        // An object is rewritten only when its current hash differs from LoadHash.
                        // Unchanged objects keep their files untouched.
                        if (!mpo.GetHashString().Equals(mpo.LoadHash))
                        {
                            using (StreamWriter writer = new StreamWriter(mpo.SavedFileName, false))
                            {
                                mpo.SaveToFile(writer);
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                        LanroviaErrorManager.WriteError("", ex);

                    }

                }
            }
            catch (Exception ex)
            {
                //ファイル書き込みエラー
                LanroviaErrorManager.WriteError("", ex);

            }
        }

        #endregion
    }

    #region 略式データクラス

    public class SongLoadTask
    {
        public string FileName;
        public bool AutoList;
        /// <summary>
        /// The constructor always replaces this true with isPlay.
        /// </summary>
        public bool AutoListAndPlay = true;
        public ISongLoader SongLoader;

        public LanroviaPlayList PlayList;


        public SongLoadTask(string fn, ISongLoader sl, LanroviaPlayList playList, bool isPlay)
        {
            this.FileName = fn;
            this.SongLoader = sl;
            this.AutoListAndPlay = isPlay;
            // Every task starts with AutoList false. Only the public field can change it
            // afterwards.
            this.AutoList = false;
            this.PlayList = playList;
        }

        public SongInformation Load()
        {
            // Needs a non-null SongLoader, which does the actual parsing of FileName.
            return SongLoader.Load(FileName);
        }

        public override string ToString()
        {
            // Uses the loader's own text when it gives one. Otherwise it shows the file name
            // without directories, so songs/a.wav gives a.wav.
            if (String.IsNullOrEmpty(SongLoader.ToString()))
            {
                return Path.GetFileName(FileName);
            }
            else
            {
                return SongLoader.ToString();
            }
        }
    }

    /// <summary>
    /// 曲のロード完了時に用いられるEventArgs
    /// </summary>
    public class SongLoadedEventArgs : EventArgs
    {
        /// <summary>
        /// PlayableObj is null when the event reports a posted or started task, or a load that
        /// failed.
        /// </summary>
        public readonly SongLoadTask Task;
        public readonly LanroviaPlayableObject PlayableObj;
        public SongLoadedEventArgs(SongLoadTask task, LanroviaPlayableObject playableObj)
        {
            this.Task = task;
            this.PlayableObj = playableObj;

        }
    }

    #endregion
}
