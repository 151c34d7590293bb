/*
 * Builds and refreshes the main form's scan, post-watch and job trees and the post list view, and
 * handles their hover, check and drag-and-drop events. Scan trees mirror BririVik sorted tree
 * nodes whose tag is reused as a show/checked flag, and check changes write that flag back and
 * save the scan. Post-watch trees hold one top-level node per PostWatch with one child per
 * cFullMessage, colored by paint_file_node and get_color_by_percent. Messages dragged out of
 * listViewPost, which show_post fills, arrive at trvPosts as an ArrayList and either join the
 * watch under the drop point or become a new watch, which is then saved and redrawn by
 * show_post_watch.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

namespace cPostWatcher {
    public partial class MainForm : System.Windows.Forms.Form {
        /*
        * Group Scan routines
        * 
        */

        //this function will refresh scan tree from reference of existing one
        private void show_scan_tree(Scan scan, TreeNode scan_root_node, bool show_all) {
            // Adds tree nodes for the scan's servers and their groups under scan_root_node, and
            // reuses a node when one already carries the same model object as its Tag. Nodes are
            // only added here, never removed, so a node hidden after it was first shown stays in
            // the tree. A model node with a null tag is treated as visible and has true stored on
            // it, so the bool casts below cannot meet null.
            for(int index = 0; index < scan.root.items().Count; index++) {
                BririVik.cSortedTreeNode server_node = (BririVik.cSortedTreeNode)scan.root.items().GetByIndex(index);
                if(server_node.tag == null)server_node.tag = true;
                // A tag of false marks a server hidden by unchecking it in trvScans_AfterCheck,
                // and it is skipped unless show_all asks for every node.
                if(!((bool)server_node.tag) && !show_all)continue;

                // The lookup matches by object reference, so it only finds a node that was created
                // earlier from this same model node.
                TreeNode TN_server = find_childnode_by_tag(scan_root_node, server_node);
                if(TN_server == null) {
                    TN_server = new TreeNode(server_node.key);
                    TN_server.Tag = server_node;
                    // The tag is already non-null at this point, so the node's check box simply
                    // copies the stored flag.
                    TN_server.Checked = (server_node.tag == null || ((bool)server_node.tag));
                    scan_root_node.Nodes.Add(TN_server);
                }

                // The server counts as usable only when its key is present in Globals.servers and
                // the server is active. A missing or inactive server is drawn red and unchecked,
                // even when its stored flag is true.
                Internet.NNTP.Client.cServer server = null;
                if(Globals.servers.Contains(server_node.key))
                    server = (Internet.NNTP.Client.cServer)Globals.servers[server_node.key];

                if(server != null && server.active) {
                    TN_server.ForeColor = Color.DarkGreen;
                } else {
                    TN_server.ForeColor = Color.Red;
                    TN_server.Checked = false;
                }

                // Groups are handled like servers, one level deeper, and each is searched for only
                // under its own server's tree node.
                for(int i = 0; i < server_node.items().Count; i++) {
                    BririVik.cSortedTreeNode group_node = (BririVik.cSortedTreeNode)server_node.items().GetByIndex(i);
                    if(group_node.tag == null)group_node.tag = true;
                    if(!((bool)group_node.tag) && !show_all)continue;

                    TreeNode TN_group = find_childnode_by_tag(TN_server, group_node);
                    if(TN_group == null) {
                        TN_group = new TreeNode(group_node.key);
                        TN_group.Tag = group_node;
                        TN_group.Checked = (group_node.tag == null || ((bool)group_node.tag));
                        TN_server.Nodes.Add(TN_group);
                    }
                }

            }
        }

        /// <summary>
        /// Depth-first, pre-order search of every level under node for the first descendant whose
        /// Tag is the same object reference as tag. It returns null for a null node, a node with no
        /// children, or no match.
        /// </summary>
        private TreeNode find_childnode_by_tag(TreeNode node, Object tag) {
            if(node == null || node.Nodes.Count <= 0)return null;
            foreach(TreeNode childnode in node.Nodes) {
                TreeNode found = childnode;
                // When a child does not match, its own subtree is searched before moving on to the
                // next sibling, and a null result from that subtree moves the loop on.
                if(found.Tag != tag) {
                    found = find_childnode_by_tag(found, tag);
                    if(found == null)continue;
                }
                return found;
            }
            return null;
        }

        /// <summary>
        /// Only top-level scan nodes get a tip, and a null node clears the tip. One ToolTip is
        /// attached to the whole trvScans control and its text is replaced for each hovered scan,
        /// so a stale tip has to be removed first.
        /// </summary>
        private void show_scan_tip(TreeNode node) {
            if((node == null) && scansToolTip != null) {
                scansToolTip.RemoveAll();
                return;
            }
            if(node == null)return;
            if(node.Parent != null)return;
            Scan scan = (Scan)node.Tag;

            if(scansToolTip != null) {
                scansToolTip.RemoveAll();
            } else {
                // The tooltip is created lazily on first use. It waits 1000 ms before appearing,
                // stays 12000 ms, and shows only while the form is active.
                scansToolTip = new ToolTip();
                scansToolTip.AutoPopDelay = 12000;
                scansToolTip.InitialDelay = 1000;
                scansToolTip.ReshowDelay = 10;
                scansToolTip.ShowAlways = false;
            }
            scansToolTip.SetToolTip(trvScans, make_scan_tip(scan));
        }

        /// <summary>
        /// Builds a multi-line tip from the scan's name, its current state, and the times and
        /// durations of its last update and reload.
        /// </summary>
        private string make_scan_tip(Scan scan) {
            string tip;

            tip = " Scan Name - " + scan.name;
        
            switch(scan.state) {
                case Scan.State.RequestNetUpdate:
                    tip = tip + "\n Status - waiting for update";
                    break;
                case Scan.State.ProcessNetUpdate:
                    tip = tip + "\n Status - processing with update";
                    break;
                case Scan.State.RequestNetReload:
                    tip = tip + "\n Status - waiting for reload";
                    break;
                case Scan.State.ProcessNetReload:
                    tip = tip + "\n Status - processing with reload";
                    break;
                case Scan.State.RequestFullLoad:
                    tip = tip + "\n Status - waiting for offline reload";
                    break;
                case Scan.State.ProcessFullLoad:
                    tip = tip + "\n Status - processing with offline reload";
                    break;
                // States not listed above, including any finished or failed state, are all shown
                // as idle.
                default:
                    tip = tip + "\n Status - idle";
                    break;
            }
        
            tip = tip
            + "\n Update time - " + scan.update_time.ToString()
            + "\n Update complited in  " + scan.update_span.ToString()
            + "\n Reload time - " + scan.reload_time.ToString()
            + "\n Reload complited in  " + scan.reload_span.ToString();

            return tip;
        }

        /// <summary>
        /// Returns the messages that have a non-empty attachment name, ordered by that name using
        /// an insertion sort. Null entries are dropped, and so are messages not marked wanted
        /// unless show_all is set.
        /// </summary>
        private ArrayList get_sorted_messages_by_filename(Hashtable table, bool show_all) {
            ArrayList result = new ArrayList();

            foreach(Internet.NNTP.Client.cFullMessage message in table.Values) {
                if(message == null)continue;
                if(message.attachment_name == null)continue;
                if(message.attachment_name.Length <= 0)continue;
                if(!show_all && !message.IsWanted())continue;

                int index = 0;
                // Each message is inserted before the first entry whose name compares greater than
                // its own. Equal names therefore keep their arrival order: with "b", "a", "b" the
                // result is "a", "b", "b" in that order. CompareTo is the culture-aware string
                // comparison.
                for(; index < result.Count; index++) {
                    if(message.attachment_name.CompareTo(((Internet.NNTP.Client.cFullMessage)result[index]).attachment_name) < 0) {
                        result.Insert(index, message);
                        break;
                    }
                }
                // The loop ends without inserting only when no existing name is greater, so the
                // message goes at the end. This also covers the first message, when the list is
                // empty.
                if(index >= result.Count) {
                    result.Add(message);
                }
            }
            return result;
        }

        /*
        * Post Sets Routine
        */

        private void listViewPost_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e) {
            // Sorting by the clicked column is delegated to the sort_listViewPost helper.
            sort_listViewPost.Sort(e.Column);
        }

        private void listViewPost_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
            // Remembers the pressed item and a drag threshold box around the press point.
            // listViewPost_MouseMove starts a drag only after the cursor leaves that box.
            listViewItemUnderMouseToDrag = listViewPost.GetItemAt(e.X, e.Y);
            dragSizeBox = drag_box(listViewItemUnderMouseToDrag, e);
        }

        private void listViewPost_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
            // Clearing the box on release stops later mouse moves from starting a drag without a
            // new press.
            dragSizeBox = Rectangle.Empty;
        }

        private void listViewPost_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
            // The tip is refreshed only when the hovered item changes. An item counts as hovered
            // only while the cursor is over its label portion; elsewhere the value is null, which
            // clears the tip.
            if(listViewPost.GetItemAt(e.X, e.Y) != postListTipsItem) {
                postListTipsItem = listViewPost.GetItemAt(e.X, e.Y);
                if(postListTipsItem != null) {
                    if(!postListTipsItem.GetBounds(ItemBoundsPortion.Label).Contains(e.X, e.Y)) {
                        postListTipsItem = null;
                    }
                }
                show_message_tip(postListTipsItem);
            }
            //drag and drop code
            if((e.Button & System.Windows.Forms.MouseButtons.Left) == System.Windows.Forms.MouseButtons.Left &&
            dragSizeBox != Rectangle.Empty &&
            !dragSizeBox.Contains(e.X, e.Y) &&
            listViewItemUnderMouseToDrag != null) {
                // The drag starts only while the left button is held, the press hit an item, and
                // the cursor has moved outside the threshold box.
                if(tabControlMain.SelectedTab != tbPost)tabControlMain.SelectedTab = tbPost;
                ArrayList selected_messages = new ArrayList();
                // If the pressed item is part of the selection, every selected item's Tag is
                // dragged; otherwise only the pressed item's Tag is. The payload is an ArrayList,
                // which is the type trvPosts_DragOver and trvPosts_DragDrop accept.
                if(listViewItemUnderMouseToDrag.Selected) {
                    for(int i = 0; i < listViewPost.SelectedItems.Count; i++) {
                        selected_messages.Add(listViewPost.SelectedItems[i].Tag);
                    }
                } else {
                    selected_messages.Add(listViewItemUnderMouseToDrag.Tag);
                }
                listViewPost.DoDragDrop(selected_messages, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Scroll);
            }
        }

        /// <summary>
        /// Replaces the list contents with one row per message in the post and keeps the post
        /// itself in the list's Tag. Each row's Tag holds its cFullMessage, which is what a drag
        /// from this list carries.
        /// </summary>
        private void show_post(Internet.NNTP.Client.cPost post) {
            ListViewItem item = null;
            listViewPost.Tag = post;
            listViewPost.Items.Clear();
            foreach(Internet.NNTP.Client.cFullMessage message in post.message_table.Values) {
                // Six columns: subject, attachment name, parts received over parts expected (for
                // example "3/5"), encoded byte count, the poster's name and address, and post
                // time.
                string[] items = new string[6]{
                    message.subject,
                    message.attachment_name,
                    message.parts.ToString("d")+"/"+ message.parts_expected.ToString("d"),
                    message.byte_count.ToString("d"),
                    message.username + " - " + message.address,
                    message.post_time.ToString()
                };
                item = new ListViewItem(items);
                item.Tag = message;
                // Messages that are still missing parts are shaded pink; complete ones keep the
                // default background.
                item.BackColor = message.HasAllParts() ? item.BackColor : Color.LightPink;
                listViewPost.Items.Add(item);
            }
            // The rows are re-sorted by the first column after every refill.
            sort_listViewPost.Sort(0);
        }

        private void trvPosts_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
            // Same hover tracking as the post list, but using the node's full bounds. The
            // resulting node, or null, selects which tip show_postwatch_tip displays.
            if(trvPosts.GetNodeAt(e.X, e.Y) != postwatchTipsNode) {
                postwatchTipsNode = trvPosts.GetNodeAt(e.X, e.Y);
                if(postwatchTipsNode != null) {
                    if(!postwatchTipsNode.Bounds.Contains(e.X, e.Y)) {
                        postwatchTipsNode = null;
                    }
                }
                show_postwatch_tip(postwatchTipsNode);
            }
        }

        /// <summary>
        /// Only file nodes, which have a parent, are handled. A file node's parent Tag is its
        /// PostWatch and its own Tag is the cFullMessage. The new check state becomes the message's
        /// wanted flag, and the watch is saved at once under ./config using its name with a .post
        /// extension.
        /// </summary>
        private void trvPosts_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e) {
            if(e.Node.Parent == null)return;
            PostWatch pw = (PostWatch)e.Node.Parent.Tag;
            Internet.NNTP.Client.cFullMessage fmessage = (Internet.NNTP.Client.cFullMessage)e.Node.Tag;
            if(fmessage == null)return;
            fmessage.setWanted(e.Node.Checked);
            pw.Save("./config/" + pw.name + ".post");
        }

        private void trvPosts_DragOver(object sender, System.Windows.Forms.DragEventArgs e) {
            // Any ArrayList payload is accepted while hovering. Its contents are checked only when
            // it is dropped.
            if(e.Data.GetDataPresent(typeof(ArrayList))) {
                e.Effect = System.Windows.Forms.DragDropEffects.Copy | System.Windows.Forms.DragDropEffects.Move | System.Windows.Forms.DragDropEffects.Scroll;
            } else {
                e.Effect = System.Windows.Forms.DragDropEffects.None;
            }
        }

        /// <summary>
        /// The type of the first element decides whether the whole list is treated as cPost objects
        /// or as cFullMessage objects, and lists starting with any other type are ignored.
        /// </summary>
        private void trvPosts_DragDrop(object sender, System.Windows.Forms.DragEventArgs e) {
            if(!e.Data.GetDataPresent(typeof(ArrayList)))return;
            ArrayList drop_list = (ArrayList)e.Data.GetData(typeof(ArrayList));
            if(drop_list.Count <= 0)return;

            if(drop_list[0].GetType() != typeof(Internet.NNTP.Client.cPost) &&
            drop_list[0].GetType() != typeof(Internet.NNTP.Client.cFullMessage))return;

            bool are_posts = (drop_list[0].GetType() == typeof(Internet.NNTP.Client.cPost));
            Internet.NNTP.Client.cPost post = null;
            Internet.NNTP.Client.cPost job_post = null;
            Internet.NNTP.Client.cFullMessage message = null;
            TreeNode post_node = null;
            PostWatch postw = null;

            // Drop coordinates arrive in screen space and are converted to tree client
            // coordinates. A drop on a file node is redirected to the post-watch node above it,
            // and a drop on empty space leaves post_node null, which creates a new watch.
            post_node = trvPosts.GetNodeAt(trvPosts.PointToClient(new Point(e.X, e.Y)));
            if(post_node != null && post_node.Parent != null)post_node = post_node.Parent;

            if(post_node != null) {
                //add drop_list of messages to selected post watch object
                postw = (PostWatch)post_node.Tag;
                if(postw == null || postw.post == null)return;

                SortedList wanted_list = new SortedList();
                // Dropped messages are added to the watch's post through its own add method, and
                // the dropped list is then marked as wanted.
                if(!are_posts) {
                    for(int i = 0; i < drop_list.Count; i++) {
                        postw.post.add((Internet.NNTP.Client.cFullMessage)drop_list[i]);
                    }
                    wanted_list = make_wanted_list(drop_list);
                } else {
                    // Messages from dropped posts are merged by id: ids the watch already holds
                    // are skipped, and only the newly added messages are marked wanted.
                    for(int i = 0; i < drop_list.Count; i++) {
                        job_post = (Internet.NNTP.Client.cPost)drop_list[i];
                        foreach(Internet.NNTP.Client.cFullMessage fmsg in job_post.message_table.Values) {
                            if(postw.post.message_table.ContainsKey(fmsg.id))continue;
                            postw.post.message_table.Add(fmsg.id, fmsg);
                            wanted_list.Add(fmsg.id, fmsg);
                        }
                    }
                    make_wanted_list(wanted_list);
                }
            } else {	//create new postwatch object
                if(are_posts) {
                    //two post were falled, so union their objects
                    if(drop_list.Count > 0) {
                        // The new post starts as a copy built by the cPost copy constructor from
                        // the first dropped post, and the remaining posts contribute their
                        // messages through add.
                        post = new Internet.NNTP.Client.cPost((Internet.NNTP.Client.cPost)drop_list[0]);
                        for(int i = 1; i < drop_list.Count; i++) {
                            job_post = (Internet.NNTP.Client.cPost)drop_list[i];
                            foreach(Internet.NNTP.Client.cFullMessage fmsg in job_post.message_table.Values) {
                                post.add(fmsg);
                            }
                        }
                    }
                    // Both branches attach the global server list to the new post before a watch
                    // is built from it.
                    post.set_server_list(Globals.servers, true);
                } else {
                    // For dropped messages, an empty post collects every non-null message and then
                    // picks its file name from that content.
                    post = new Internet.NNTP.Client.cPost();
                    for(int i = 0; i < drop_list.Count; i++) {
                        message = (Internet.NNTP.Client.cFullMessage)drop_list[i];
                        if(message == null)continue;
                        post.add(message);
                    }
                    post.file_name = post.choose_filename();
                    post.set_server_list(Globals.servers, true);
                }
                // Every message of the new watch is marked wanted. Its node is added and selected
                // before show_post_watch runs, and show_post_watch finds that node by Tag instead
                // of adding a second one.
                postw = create_postwatch(post);
                make_wanted_list(postw.post.message_table);
                TreeNode node = new TreeNode(postw.name);
                node.Tag = postw;
                trvPosts.Nodes.Add(node);
                trvPosts.SelectedNode = node;
            }
            // Both the existing-watch and the new-watch paths save the watch and rebuild its file
            // nodes with the node expanded.
            postw.Save();
            show_post_watch(postw, true);
        }

        /// <summary>
        /// Fills a post-watch node on its first expansion. A node whose only child has no Tag is
        /// treated as an unfilled placeholder, and that child is removed before the real file nodes
        /// are built. Any exception is written to the log at the general error level instead of
        /// escaping the event handler.
        /// </summary>
        private void trvPosts_AfterExpand(object sender, System.Windows.Forms.TreeViewEventArgs e) {
            try {
                PostWatch postwatch = (PostWatch)e.Node.Tag;
                if(e.Node.Nodes.Count > 1 || e.Node.Nodes[0].Tag != null)return;
                if(postwatch.post.message_table.Count <= 0)return;

                e.Node.Nodes.RemoveAt(0);
                show_post_watch(postwatch, true);
            } catch(Exception ex) {
                Globals.log.write((uint)MessageLevelNames.General_error, "Exception in MainForm.trvPosts_AfterExpand. Message - " + ex.Message + " Location - " + ex.StackTrace.ToString());
            }
        }

        /// <summary>
        /// Finds the top-level node whose Tag is this watch, or creates it, then rebuilds all of
        /// its file nodes. A new node takes its check state from the watch's download flag and is
        /// shaded light blue when the post is newer than the watch's previous update. That shading
        /// is set only when the node is created.
        /// </summary>
        public void show_post_watch(PostWatch post_watch, bool expanded) {
            TreeNode post_watch_node = null;
            for(int index = 0; post_watch_node == null && index < trvPosts.Nodes.Count; index++) {
                if(trvPosts.Nodes[index].Tag == post_watch)post_watch_node = trvPosts.Nodes[index];
            }
            if(post_watch_node == null) {
                post_watch_node = new TreeNode(post_watch.name);
                post_watch_node.Tag = post_watch;
                trvPosts.Nodes.Add(post_watch_node);
                post_watch_node.Checked = post_watch.download;
                if(post_watch.previous_update_time.Ticks < post_watch.post.post_time.Ticks)
                    post_watch_node.BackColor = Color.LightBlue;
            }
            post_watch_node.Text = post_watch.name;
            // Sorting is turned off while the children are cleared and re-added, and turned back
            // on afterwards so the tree is sorted once. BeginUpdate and EndUpdate keep the tree
            // from redrawing until the rebuild is finished.
            trvPosts.BeginUpdate();
            trvPosts.Sorted = false;
            post_watch_node.Nodes.Clear();

            show_post_tree(post_watch, post_watch_node, true);
            //paint nodes
            for(int file_index = 0; file_index < post_watch_node.Nodes.Count; file_index++) {
                paint_file_node(post_watch_node.Nodes[file_index], post_watch);
            }
            if(expanded && !post_watch_node.IsExpanded)post_watch_node.Expand();
            trvPosts.Sorted = true;
            trvPosts.EndUpdate();
        }

        /// <summary>
        /// Refreshes one file's node in the post-watch tree and, if a job for the same watch is
        /// listed, in the jobs tree too. The post-watch node is found by comparing names, and the
        /// job node by the job being the same PostWatch object. If no post-watch node matches, the
        /// method returns before the jobs tree is touched. expand affects only the job node.
        /// </summary>
        public void show_file_watch(Internet.NNTP.Client.cFullMessage fmsg, PostWatch post_watch, bool expand) {
            if(fmsg == null || post_watch == null)return;
            int index;
            TreeNode post_node = null;

            //search for corresponding node in postwatch TreeView
            for(index = 0; index < trvPosts.Nodes.Count; index++) {
                if(((PostWatch)trvPosts.Nodes[index].Tag).name.CompareTo(post_watch.name) != 0)continue;
                post_node = trvPosts.Nodes[index];
                break;
            }
            if(post_node == null)return;
            show_file_watch(fmsg, post_node);

            //search for corresponding node in jobs TreeView
            post_node = null;
            for(index = 0; index < trvJobs.Nodes.Count; index++) {
                JobRequest jr = (JobRequest)trvJobs.Nodes[index].Tag;
                if(jr == null)continue;
                if(jr.job != post_watch)continue;
                post_node = trvJobs.Nodes[index];
                break;
            }
            if(post_node == null)return;
            show_file_watch(fmsg, post_node);
            if(expand)post_node.Expand();
        }

        /// <summary>
        /// Finds or creates the file node for fmsg under post_node and repaints it. A post-watch
        /// parent also gets its check box synced to the message's wanted flag. Any other parent is
        /// treated as a JobRequest whose job is a PostWatch.
        /// </summary>
        public void show_file_watch(Internet.NNTP.Client.cFullMessage fmsg, TreeNode post_node) {
            if(fmsg == null || post_node == null)return;
            TreeNode file_node = find_file_node(fmsg, post_node);

            if(file_node == null) {
                file_node = new TreeNode(fmsg.attachment_name);
                file_node.Tag = fmsg;
                post_node.Nodes.Add(file_node);
            }
            if(post_node.Tag.GetType() == typeof(PostWatch)) {
                paint_file_node(file_node, (PostWatch)post_node.Tag);
                // The check state is written only when it differs from the message's wanted flag.
                if(file_node.Checked != fmsg.IsWanted()) {
                    file_node.Checked = fmsg.IsWanted();
                }
            } else {
                paint_file_node(file_node, (PostWatch)((JobRequest)post_node.Tag).job);
            }
        }

        /// <summary>
        /// A child matches when its Tag is the same object as fmsg, or failing that when the hash
        /// codes of the two message ids are equal. On an id match the node's Tag is switched to
        /// fmsg so later reference lookups succeed. Children with no Tag, such as the expand
        /// placeholder, are skipped, and null is returned when nothing matches.
        /// </summary>
        private TreeNode find_file_node(Internet.NNTP.Client.cFullMessage fmsg, TreeNode post_node) {
            TreeNode file_node = null;
            for(int index = 0; index < post_node.Nodes.Count; index++) {
                if(post_node.Nodes[index].Tag == null)continue;
                if(post_node.Nodes[index].Tag == fmsg) {
                    file_node = post_node.Nodes[index];
                    break;
                }
                if(((Internet.NNTP.Client.cFullMessage)post_node.Nodes[index].Tag).id.GetHashCode() != fmsg.id.GetHashCode())continue;
                file_node = post_node.Nodes[index];
                file_node.Tag = fmsg;	//if message created new object, change it in filenode
                break;
            }
            return file_node;
        }

        /// <summary>
        /// Sets the node's text and background from the message state and returns the node, or null
        /// if the node has no message. verify_state runs first so the checks below read up-to-date
        /// state. The checks apply in order: no parts yet stays yellow, then assembled, error,
        /// missing, queued or created, and otherwise download progress.
        /// </summary>
        private TreeNode paint_file_node(TreeNode file_node, PostWatch post_watch) {
            Internet.NNTP.Client.cFullMessage fmessage = (Internet.NNTP.Client.cFullMessage)file_node.Tag;
            if(fmessage == null)return null;
            
            if(file_node.Text.CompareTo(fmessage.attachment_name) != 0) {
                file_node.Text = fmessage.attachment_name;
            }
            file_node.BackColor = Color.Yellow;
            fmessage.verify_state();
            if(fmessage.parts <= 0)return file_node;
            if(fmessage.IsAssembled()) {
                // An assembled file is light green when every part arrived and none is missing,
                // and dark olive green otherwise.
                file_node.BackColor = fmessage.HasAllParts() && !fmessage.HasMissing() ? Color.LightGreen : Color.DarkOliveGreen;
            } else if(fmessage.HasError()) {
                file_node.BackColor = Color.LightPink;
            } else if(fmessage.HasMissing()) {
                file_node.BackColor = Color.FromArgb(255, 141, 131);
            } else {
                if(fmessage.IsInServerQueue() || fmessage.IsCreated()) {
                    file_node.BackColor = Color.White;
                    // A queued or created file starts white, turns light salmon while parts are
                    // still missing, and turns light blue when it is complete and was posted after
                    // the watch's previous update.
                    if(!fmessage.HasAllParts()) {
                        file_node.BackColor = Color.LightSalmon;
                    } else if(fmessage.post_time.Ticks > post_watch.previous_update_time.Ticks) {
                        file_node.BackColor = Color.LightBlue;
                    }
                } else {
                    // Progress counts both downloaded and decoded parts against the total, using
                    // integer division. For example, 3 downloaded and 2 decoded out of 20 parts
                    // gives 500 / 20 = 25, which falls in the 20 to 29 band.
                    int percent = (int)((fmessage.parts_download() + fmessage.parts_decoded())*100 / fmessage.parts);
                    file_node.BackColor = get_color_by_percent(percent);
                }
            }
            return file_node;
        }

        /// <summary>
        /// Maps a percentage onto one of ten fixed 10-point color bands: 0 is white, 100 and above
        /// is light green, and each band in between has its own pastel shade. For example, 25 gives
        /// (181, 255, 170). Any value below 10 other than 0, negatives included, gets the first
        /// pale yellow.
        /// </summary>
        private Color get_color_by_percent(int percent) {
            Color color = Color.White;

            if(percent == 0) {
                color = Color.White;
            } else if(percent < 10) {
                color = Color.FromArgb(255, 255, 155);
            } else if(percent < 20) {
                color = Color.FromArgb(220, 254, 186);
            } else if(percent < 30) {
                color = Color.FromArgb(181, 255, 170);
            } else if(percent < 40) {
                color = Color.FromArgb(191, 255, 223);
            } else if(percent < 50) {
                color = Color.FromArgb(185, 255, 248);
            } else if(percent < 60) {
                color = Color.FromArgb(196, 239, 255);
            } else if(percent < 70) {
                color = Color.FromArgb(200, 227, 255);
            } else if(percent < 80) {
                color = Color.FromArgb(204, 218, 255);
            } else if(percent < 90) {
                color = Color.FromArgb(234, 223, 255);
            } else if(percent < 100) {
                color = Color.FromArgb(245, 207, 255);
            } else {
                color = Color.LightGreen;
            }
            return color;
        }


        /// <summary>
        /// Static entry point that forwards to the given form's show_post_watch, for callers that
        /// hold a form reference but need a static method.
        /// </summary>
        public static void show_post_watch_static(MainForm form, PostWatch postw, bool expand) {
            form.show_post_watch(postw, expand);
        }

        /// <summary>
        /// A top-level node gets a summary of the whole watch, and a file node gets details of its
        /// message, whose PostWatch is the parent's Tag. A null node only clears the tip. As with
        /// scans, one lazily created ToolTip on trvPosts has its text replaced for each node.
        /// </summary>
        private void show_postwatch_tip(TreeNode node) {
            if((node == null) && postwatchToolTip != null) {
                postwatchToolTip.RemoveAll();
                return;
            }
            if(node == null)return;
            PostWatch postw;
            Internet.NNTP.Client.cFullMessage message = null;
            if(node.Parent == null) {
                postw = (PostWatch)node.Tag;
            } else {
                postw = (PostWatch)node.Parent.Tag;
                message = (Internet.NNTP.Client.cFullMessage)node.Tag;
            }



            if(postwatchToolTip != null) {
                postwatchToolTip.RemoveAll();
            } else {
                postwatchToolTip = new ToolTip();
                postwatchToolTip.AutoPopDelay = 12000;
                postwatchToolTip.InitialDelay = 1000;
                postwatchToolTip.ReshowDelay = 10;
                postwatchToolTip.ShowAlways = false;
            }
            string str;
            int downloaded = 0;
            int with_error = 0;
            int missing = 0;
            if(message == null) {
                string servers = "";
                string groups = "";
                // Server and group names are joined with a trailing space after each name.
                for(int i = 0; i < postw.post_servers().Count; i++) {
                    servers = servers + ((Internet.NNTP.Client.cServer)postw.post_servers().GetByIndex(i)).name + " ";
                }
                for(int i = 0; i < postw.groups_list().Count; i++) {
                    groups = groups + ((Internet.NNTP.Client.cGroup)postw.groups_list().GetByIndex(i)).name + " ";
                }
                // For the watch summary, files are counted as done, as errors, or as missing. A
                // file with an error is not also counted as missing, because of the else.
                foreach(Internet.NNTP.Client.cFullMessage fmsg in postw.post.message_table.Values) {
                    if(fmsg.IsDone())downloaded++;
                    if(fmsg.HasError())with_error++;
                    else if(fmsg.HasMissing())missing++;
                }
                // The "###,###,###,###" format groups digits, so 1234567 becomes "1,234,567",
                // while a byte count of 0 formats as an empty string. The sender's address is
                // shown only when it is non-empty.
                str = " Post Name - " + postw.name
                    + "\n Subject - " + postw.post.subject
                    + "\n Post filename - " + postw.post.file_name
                    + "\n Size encoded - " + postw.post.byte_count.ToString("###,###,###,###")
                    + "\n Files total - " + postw.post.message_table.Count.ToString()
                    + "\n Files done - " + downloaded.ToString()
                    + "\n Files with error - " + with_error.ToString()
                    + "\n Files not found - " + missing.ToString()
                    + "\n Download path - " + postw.store_path
                    + "\n Groups - " + groups
                    + "\n Servers - " + servers
                    + "\n From " + postw.post.from_name + (postw.post.from_address.Length > 0 ? " - " + postw.post.from_address : "")
                    + "\n Posted " + postw.post.post_time.ToString()
                    + "\n Post is watching since " + postw.created_time.ToString()
                    + "\n Post updated at " + postw.updated_time.ToString();
            } else {
                // Parts are counted as decoded, error or not found; other states are not counted.
                foreach(Internet.NNTP.Client.cMessageID messagei in message.message_table().Values) {
                    switch(messagei.state) {
                        case (int)Internet.NNTP.Client.cMessageID.State.Decoded:
                            {
                                downloaded++;
                                break;
                            }
                        case (int)Internet.NNTP.Client.cMessageID.State.Error:
                            {
                                with_error++;
                                break;
                            }

                        case (int)Internet.NNTP.Client.cMessageID.State.NotFound:
                            {
                                missing++;
                                break;
                            }
                    }
                }
            
                str = " Filename - " + message.attachment_name
                        + "\n Subject - " + message.subject
                        + "\n Size encoded - " + message.byte_count.ToString("###,###,###,###")
                        + "\n Parts In/All - " + message.parts.ToString()+"/" + message.parts_expected.ToString();
                // Status is chosen in order of precedence: done, then partly downloaded, then
                // parts missing, then error, and otherwise found.
                if(message.IsDone())
                    str += "\n Status - downloaded";
                else if(message.IsProcessing())
                    str += "\n Status - partly downloaded";
                else if(message.HasMissing())
                    str += "\n Status - not all parts was found";
                else if(message.HasError())
                    str += "\n Status - there was error downloading";
                else str += "\n Status - found";

                str = str + "\n Parts downloaded - " + downloaded.ToString()
                        + "\n Parts with error - " + with_error.ToString()
                        + "\n Parts not found - " + missing.ToString()
                        + "\n From " + message.username + (message.address.Length > 0 ? " - " + message.address : "")
                        + "\n Posted " + message.post_time.ToString();
            }
            postwatchToolTip.SetToolTip(trvPosts, str);
        }

        private void trvScans_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
            // Same hover tracking as the posts tree; the node under the cursor, or null, is passed
            // to show_scan_tip.
            if(trvScans.GetNodeAt(e.X, e.Y) != scansTipsNode) {
                scansTipsNode = trvScans.GetNodeAt(e.X, e.Y);
                if(scansTipsNode != null) {
                    if(!scansTipsNode.Bounds.Contains(e.X, e.Y)) {
                        scansTipsNode = null;
                    }
                }
                show_scan_tip(scansTipsNode);
            }
        }

        /// <summary>
        /// Scan nodes themselves are ignored. For a server or group node, the check state is stored
        /// into the BririVik node's tag, which is the same flag show_scan_tree reads to hide or
        /// show it. The owning Scan is then saved; it is the parent of a server node and the
        /// grandparent of a group node.
        /// </summary>
        private void trvScans_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e) {
            if(e.Node == null || e.Node.Parent == null)return;
            BririVik.cSortedTreeNode node = (BririVik.cSortedTreeNode)e.Node.Tag;
            if(node != null) {
                node.tag = e.Node.Checked;
            }
            if(e.Node.Parent.Parent == null) {
                ((Scan)e.Node.Parent.Tag).Save();
            } else {
                ((Scan)e.Node.Parent.Parent.Tag).Save();
            }
        }

        /// <summary>
        /// Returns the top-level jobs node whose Tag is this same JobRequest object, or null when
        /// none matches.
        /// </summary>
        private TreeNode get_job_request_node(JobRequest jr) {
            TreeNode node = null;
            for(int i = 0; i < trvJobs.Nodes.Count; i++) {
                if(trvJobs.Nodes[i].Tag != jr)continue;
                node = trvJobs.Nodes[i];
                break;
            }
            return node;
        }

        /// <summary>
        /// Nodes that are not top-level in trvJobs, or have no request or job, are left unchanged.
        /// Otherwise the node is reset to white and its text and color are set from the request
        /// status and the job's type.
        /// </summary>
        private void show_job_node(TreeNode node) {
            if(!trvJobs.Nodes.Contains(node)
            || node.Tag == null)return;
            JobRequest request = (JobRequest)node.Tag;
            if(request.job == null)return;

            node.BackColor = Color.White;
            // The status is a State of the job's own type.
            if(request.job.GetType() == typeof(Scan)) {
                // While a job is waiting or running, the text is rebuilt from the job name plus an
                // activity label. A finished, aborted or failed status instead appends a suffix to
                // the current text and sets the color: green for done, pink for aborted, purple
                // for error.
                switch(request.status) {
                    case (int)Scan.State.RequestFullLoad:
                    case (int)Scan.State.ProcessFullLoad: {
                            node.Text = request.job.name + " - offline reload";
                            break;
                        }
                    case (int)Scan.State.RequestNetReload:
                    case (int)Scan.State.ProcessNetReload: {
                            node.Text = request.job.name + " - read all headers";
                            break;
                        }
                    case (int)Scan.State.RequestNetUpdate:
                    case (int)Scan.State.ProcessNetUpdate: {
                            node.Text = request.job.name + " - read new headers";
                            break;
                        }
                    case (int)Scan.State.Success: {
                            node.Text = node.Text + " - done";
                            node.BackColor = Color.LightGreen;
                            break;
                        }
                    case (int)Scan.State.Aborted: {
                            node.Text = node.Text + " - aborted";
                            node.BackColor = Color.LightPink;
                            break;
                        }
                    case (int)Scan.State.Error: {
                            node.Text = node.Text + " - error";
                            node.BackColor = Color.Purple;
                            break;
                        }
                }
            }
            if(request.job.GetType() == typeof(PostWatch)) {
                switch(request.status) {
                    case (int)PostWatch.State.RequestVerification:
                    case (int)PostWatch.State.ProcessVerification: {
                            node.Text = request.job.name + "  - verify";
                            break;
                        }
                    case (int)PostWatch.State.RequestDownload:
                    case (int)PostWatch.State.ProcessDownload: {
                            node.Text = request.job.name + "  - download";
                            break;
                        }
                    case (int)PostWatch.State.RequestWatch:
                    case (int)PostWatch.State.ProcessWatch: {
                            node.Text = request.job.name + " - update";
                            break;
                        }
                    case (int)PostWatch.State.Aborted: {
                            node.Text = node.Text + " - aborted";
                            node.BackColor = Color.LightPink;
                            break;
                        }
                    case (int)PostWatch.State.Error: {
                            node.Text = node.Text + " - error";
                            node.BackColor = Color.Purple;
                            break;
                        }
                    case (int)PostWatch.State.Success: {
                            node.Text = node.Text + " - done";
                            node.BackColor = Color.LightGreen;
                            break;
                        }
                }
            }
            if(request.job.GetType() == typeof(MessageWatch)) {
                switch(request.status) {
                    case (int)MessageWatch.State.RequestReadMessage:
                    case (int)MessageWatch.State.ProcessReadMessage: {
                            node.Text = request.job.name + "  - read";
                            break;
                        }
                    case (int)MessageWatch.State.Aborted: {
                            node.Text = node.Text + " - aborted";
                            node.BackColor = Color.LightPink;
                            break;
                        }
                    case (int)MessageWatch.State.Error: {
                            node.Text = node.Text + " - error";
                            node.BackColor = Color.Purple;
                            break;
                        }
                    case (int)MessageWatch.State.Success: {
                            node.Text = node.Text + " - done";
                            node.BackColor = Color.LightGreen;
                            break;
                        }

                }
            }
            // The job currently running and busy is shaded light blue, which overrides the status
            // color above.
            if(request == current_job && request.job != null && request.job.IsBusy()) {
                node.BackColor = Color.LightBlue;
            }
            //show count of jobs in tab
            int total_jobs = current_job != null && current_job.job != null && current_job.job.IsBusy() ? jobs_list.Count + 1 : jobs_list.Count;
            if(total_jobs > 0) {
                tabJobs.Text = "Jobs - " + total_jobs.ToString();
            } else {
                tabJobs.Text = "Job";
            }
        }

        private void trvJobs_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
            // Same hover tracking again, feeding the jobs tree's tip.
            if(trvJobs.GetNodeAt(e.X, e.Y) != jobsTipsNode) {
                jobsTipsNode = trvJobs.GetNodeAt(e.X, e.Y);
                if(jobsTipsNode != null) {
                    if(!jobsTipsNode.Bounds.Contains(e.X, e.Y)) {
                        jobsTipsNode = null;
                    }
                }
                show_job_tip(jobsTipsNode);
            }
        }

        /// <summary>
        /// Colors the group's node in the jobs tree by update progress. The path is found in three
        /// steps: the job node whose job is this scan, then the child named after the group's
        /// server, then the grandchild named after the group. Nothing happens if the scan, group,
        /// server info or server is null, or if any step finds no node.
        /// </summary>
        private void show_group_update_progress(Scan scan, Internet.NNTP.Client.cGroup group, int percent) {
            if(scan == null || group == null || group.server_info == null || group.server_info.server == null)return;
            TreeNode scan_node = null;
            Internet.NNTP.Client.cServer server = group.server_info.server;
            for(int index = 0; scan_node == null && index < trvJobs.Nodes.Count; index++) {
                JobRequest jr = (JobRequest)trvJobs.Nodes[index].Tag;
                // Jobs of other types never match the scan.
                if(scan != jr.job)continue;
                scan_node = trvJobs.Nodes[index];
            }
            TreeNode server_node = null;
            // This loop does not stop at the first name match, so if several servers share a name,
            // the last one is used.
            for(int index = 0; scan_node != null && index < scan_node.Nodes.Count; index++) {
                if(scan_node.Nodes[index].Text.CompareTo(server.name) != 0)continue;
                server_node = scan_node.Nodes[index];
            }
            for(int index = 0; server_node != null && index < server_node.Nodes.Count; index++) {
                if(server_node.Nodes[index].Text.CompareTo(group.name) != 0)continue;
                TreeNode node = server_node.Nodes[index];
                // Every group child with a matching name is colored using the same percentage
                // bands as file progress.
                node.BackColor = get_color_by_percent(percent);
            }
        }
    }
}
