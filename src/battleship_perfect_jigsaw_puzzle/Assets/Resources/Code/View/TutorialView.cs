/*
 * Places a tutorial hint, made of a background, a label and a bouncing arrow, next to target
 * objects. The layout depends on a tutorial id and the current level. If the id and level don't
 * match any case, the object deactivates itself. DressMe may run before Start: it then only stores
 * its arguments, and Start replays them. Once placed, the arrow moves back and forth by _step on
 * repeated one-second TweenPosition tweens, which MoveArrow keeps chaining.
 */
using UnityEngine;

public class TutorialView : MonoBehaviour {

    public GameObject bg_go;
    public UISprite bg_decor_top;
    public UISprite bg_decor_bottom;    
    public GameObject arrow_go;
    public GameObject arrow_2_go;
    public GameObject label_go;

    private string _info;
    private int _tut_id;
    private GameObject _main_target_go;
    private GameObject _target_go;
    private bool _available;
    private bool _dressed;
    private int _direction;
    private int _step;


    /// <summary>
    /// _available stays false until Start, so a DressMe call made earlier only stores its
    /// arguments.
    /// </summary>
    void Awake () {
        _available = false;
        _dressed = false;
    }

    /// <summary>
    /// If DressMe was never called, the stored id is 0. No case matches 0, so the object ends up
    /// deactivated.
    /// </summary>
    void Start () {
        _available = true;
        if (!_dressed) DressMe (_info, _tut_id, _main_target_go, _target_go);        
    }

    /// <summary>
    /// The screen counts as small when AppConfig's screenHeight is under 800 and not 768. Example:
    /// 720 is small and gets addOnY 20; 768 and 1024 get 0. addOnY moves the panel and arrow
    /// further from the target.
    /// </summary>
    public void DressMe (string info, int tut_id, GameObject main_target_go, GameObject target_go = null) {
        bool isSmallScreen = true;
        if (AppConfig.Instance.screenHeight >= 800 || AppConfig.Instance.screenHeight == 768) isSmallScreen = false;
        float addOnY = 0;
        if (isSmallScreen) addOnY = 20;

        // These are stored whether or not layout runs now, so Start can replay the same call.
        _info = info;
        _tut_id = tut_id;
        _main_target_go = main_target_go;
        _target_go = target_go;

        // Each bounce moves the arrow 10 units. The sign flips after every tween.
        _direction = 1;
        _step = 10;

        bool success = false;
        // The second arrow starts hidden, and only case 3 shows it.
        if (arrow_2_go != null) {
            NGUITools.SetActive (arrow_2_go, false);
        }

        Vector3 v = new Vector3 (0, 0, -5);
        label_go.transform.localPosition = v;

        if (_available) {
          _dressed = true;

          UILabel label = label_go.GetComponent<UILabel> ();
          label.text = _info;
          label.MakePixelPerfect ();
    
          // Every case except -1 applies only on certain levels. If a case leaves success false,
          // the hint is hidden below. Cases 12 and 24 never set success, so those ids always hide
          // it.
          switch (_tut_id) {
            // Needs no target. Raises the hint by 40 * dialogsMulty and rescales the arrow's own
            // position by dialogsMulty.
            case -1:
              success = true;
              Vector3 position = transform.localPosition;
              position.z = -10;
              position.y += 40*AppConfig.Instance.dialogsMulty;
              transform.localPosition = position;
              arrow_go.transform.localPosition *= AppConfig.Instance.dialogsMulty;
              break;
            // The arrow sits above the label and the panel goes 170 (plus addOnY) * dialogsMulty
            // below the target. If that falls below a quarter of the screen height under centre,
            // the panel goes beside the target instead. Example: with multiplier 1, addOnY 0,
            // target (50, -100) and Screen.height * pixelSize of 800, v.y is -270, under -200. The
            // target is right of centre, so v becomes (-90, -150) and the arrow (140, 0).
            case 1:
              if ((LevelModel.Instance.current_level < 3)) {
                success = true;
                arrow_go.transform.localRotation = Quaternion.Euler(0,0,0);           
                arrow_go.transform.localPosition = new Vector3(0, 90+addOnY, 0)*AppConfig.Instance.dialogsMulty;
                v = _target_go.transform.localPosition;
                v.x = _target_go.transform.localPosition.x;
                v.y -= (170*AppConfig.Instance.dialogsMulty + addOnY*AppConfig.Instance.dialogsMulty);
                v.z = -5;
                if (v.y < -Screen.height*AppConfig.Instance.pixelSize*0.25f) {
                  if (v.x > 0) {
                    arrow_go.transform.localPosition = new Vector3(140+addOnY, 0, 0)*AppConfig.Instance.dialogsMulty;
                    v.x -= (140*AppConfig.Instance.dialogsMulty + addOnY*AppConfig.Instance.dialogsMulty);
                    v.y += 120*AppConfig.Instance.dialogsMulty;
                  } else {    
                    arrow_go.transform.localPosition = new Vector3(-140-addOnY, 0, 0)*AppConfig.Instance.dialogsMulty;
                    v.x += (140*AppConfig.Instance.dialogsMulty + addOnY*AppConfig.Instance.dialogsMulty);
                    v.y += 120*AppConfig.Instance.dialogsMulty;
                  }
                }
                gameObject.transform.localPosition = v;
              }
              break;
            // The arrow is turned 180° below the label and the panel goes 195 (plus addOnY) *
            // dialogsMulty above the main target.
            case 2:
              if ((LevelModel.Instance.current_level < 4)) {
                success = true;
                arrow_go.transform.localRotation = Quaternion.Euler(0,0,180);               
                arrow_go.transform.localPosition = new Vector3(0, -90-addOnY, 0)*AppConfig.Instance.dialogsMulty;
                v = _main_target_go.transform.localPosition;
                v.y = _main_target_go.transform.localPosition.y+195*AppConfig.Instance.dialogsMulty + addOnY*AppConfig.Instance.dialogsMulty;
                v.z = -5;
                            
                gameObject.transform.localPosition = v;
              }
              break;
            // Two parallel arrows, 110 units apart. The panel is pinned near the top left: 0.69 of
            // the screen height plus half the background's y scale, both converted by pixelSize.
            case 3:
              if ((LevelModel.Instance.current_level == 3)) {
                success = true;
                
                NGUITools.SetActive (arrow_2_go, true);
                            
                arrow_go.transform.localRotation = Quaternion.Euler(0,0,180);               
                arrow_go.transform.localPosition = new Vector3(145+addOnY, 30, 0)*AppConfig.Instance.dialogsMulty;
                    
                arrow_2_go.transform.localRotation = Quaternion.Euler(0,0,180);               
                arrow_2_go.transform.localPosition = new Vector3(255+addOnY, 30, 0)*AppConfig.Instance.dialogsMulty;
                
                v = new Vector3(0, 0, 0);
                v.y = Screen.height*0.69f*AppConfig.Instance.pixelSize + bg_go.transform.localScale.y*0.5f*AppConfig.Instance.pixelSize - addOnY*AppConfig.Instance.dialogsMulty; 
                v.x = -185*AppConfig.Instance.dialogsMulty - addOnY*AppConfig.Instance.dialogsMulty;
                v.z = -5;
                gameObject.transform.localPosition = v;
              }
              break;
            // The arrow is turned 90° on the left. The panel's x and y come only from screen size,
            // so it sits 240 * dialogsMulty in from the left edge at 0.7 screen height.
            case 4:
              if ((LevelModel.Instance.current_level == 3)) {
                success = true;
                            
                arrow_go.transform.localRotation = Quaternion.Euler(0,0,90);               
                arrow_go.transform.localPosition = new Vector3(-130-addOnY, 0, 0)*AppConfig.Instance.dialogsMulty;
                v = _main_target_go.transform.localPosition;
                v.x = -Screen.width*0.5f*AppConfig.Instance.pixelSize + 240*AppConfig.Instance.dialogsMulty + addOnY*AppConfig.Instance.dialogsMulty;
                v.y = Screen.height*0.7f*AppConfig.Instance.pixelSize;
                v.z = -5;
                gameObject.transform.localPosition = v;
              }
              break;
            // The panel's x is the sum of the two objects' local x, and its y is 250 *
            // dialogsMulty above the main target minus addOnY.
            case 5:
              if ((LevelModel.Instance.current_level == 4)) {
                success = true;
             
                arrow_go.transform.localRotation = Quaternion.Euler(0,0,180);               
                arrow_go.transform.localPosition = new Vector3(0, -100-addOnY, 0)*AppConfig.Instance.dialogsMulty;
                v = _main_target_go.transform.localPosition;
                v.y = _main_target_go.transform.localPosition.y + 250*AppConfig.Instance.dialogsMulty - addOnY*AppConfig.Instance.dialogsMulty;
                v.x = _main_target_go.transform.localPosition.x + _target_go.transform.localPosition.x;
                v.z = -5;
                gameObject.transform.localPosition = v;
              }
              break;
            case 6:
              if ((LevelModel.Instance.current_level == 5)) {
                success = true;
                arrow_go.transform.localRotation = Quaternion.Euler(0,0,180);               
                arrow_go.transform.localPosition = new Vector3(0, -90-addOnY, 0)*AppConfig.Instance.dialogsMulty;
                v = _main_target_go.transform.localPosition;
                v.y = _main_target_go.transform.localPosition.y+130*AppConfig.Instance.dialogsMulty+addOnY*AppConfig.Instance.dialogsMulty;
                v.x = _main_target_go.transform.localPosition.x + _target_go.transform.localPosition.x;
                v.z = -5;
                            
                gameObject.transform.localPosition = v;
              }
              break;

            case 12:
                break;

            // Same placement as case 1, but for level 23 only. Case 14 repeats it for level 34.
            case 13: {
                    if ((LevelModel.Instance.current_level == 23)) {
                        success = true;
                        arrow_go.transform.localRotation = Quaternion.Euler(0, 0, 0);
                        arrow_go.transform.localPosition = new Vector3(0, 90 + addOnY, 0) * AppConfig.Instance.dialogsMulty;
                        v = _target_go.transform.localPosition;
                        v.x = _target_go.transform.localPosition.x;
                        v.y -= (170 * AppConfig.Instance.dialogsMulty + addOnY * AppConfig.Instance.dialogsMulty);
                        v.z = -5;
                        if (v.y < -Screen.height * AppConfig.Instance.pixelSize * 0.25f) {
                            if (v.x > 0) {
                                arrow_go.transform.localPosition = new Vector3(140 + addOnY, 0, 0) * AppConfig.Instance.dialogsMulty;
                                v.x -= (140 * AppConfig.Instance.dialogsMulty + addOnY * AppConfig.Instance.dialogsMulty);
                                v.y += 120 * AppConfig.Instance.dialogsMulty;
                            } else {
                                arrow_go.transform.localPosition = new Vector3(-140 - addOnY, 0, 0) * AppConfig.Instance.dialogsMulty;
                                v.x += (140 * AppConfig.Instance.dialogsMulty + addOnY * AppConfig.Instance.dialogsMulty);
                                v.y += 120 * AppConfig.Instance.dialogsMulty;
                            }
                        }
                        gameObject.transform.localPosition = v;
                    }
                }
                break;
            case 14: {
                    if ((LevelModel.Instance.current_level == 34)) {
                        success = true;
                        arrow_go.transform.localRotation = Quaternion.Euler(0, 0, 0);
                        arrow_go.transform.localPosition = new Vector3(0, 90 + addOnY, 0) * AppConfig.Instance.dialogsMulty;
                        v = _target_go.transform.localPosition;
                        v.x = _target_go.transform.localPosition.x;
                        v.y -= (170 * AppConfig.Instance.dialogsMulty + addOnY * AppConfig.Instance.dialogsMulty);
                        v.z = -5;
                        if (v.y < -Screen.height * AppConfig.Instance.pixelSize * 0.25f) {
                            if (v.x > 0) {
                                arrow_go.transform.localPosition = new Vector3(140 + addOnY, 0, 0) * AppConfig.Instance.dialogsMulty;
                                v.x -= (140 * AppConfig.Instance.dialogsMulty + addOnY * AppConfig.Instance.dialogsMulty);
                                v.y += 120 * AppConfig.Instance.dialogsMulty;
                            } else {
                                arrow_go.transform.localPosition = new Vector3(-140 - addOnY, 0, 0) * AppConfig.Instance.dialogsMulty;
                                v.x += (140 * AppConfig.Instance.dialogsMulty + addOnY * AppConfig.Instance.dialogsMulty);
                                v.y += 120 * AppConfig.Instance.dialogsMulty;
                            }
                        }
                        gameObject.transform.localPosition = v;
                    }
                }
                break;

            // Arrow-only hint: the background, label and decor are hidden and addOnY is ignored.
            // Case 19 does the same above the main target.
            case 18: {
              if ((LevelModel.Instance.current_level == 2 || LevelModel.Instance.current_level == 3)) {
                success = true;
                NGUITools.SetActive (bg_go, false);
                NGUITools.SetActive (label_go, false);
                bg_decor_top.enabled = false;
                bg_decor_bottom.enabled = false;

                arrow_go.transform.localRotation = Quaternion.Euler(0,0,0);
                arrow_go.transform.localPosition = new Vector3(0, 90, 0)*AppConfig.Instance.dialogsMulty;
                v = _target_go.transform.localPosition;
                v.x = _target_go.transform.localPosition.x;
                v.y -= 170*AppConfig.Instance.dialogsMulty;
                v.z = -5;
                gameObject.transform.localPosition = v;
              }
            }
            break;
            case 19: {
              if ((LevelModel.Instance.current_level <= 4)) {
                success = true;
                NGUITools.SetActive (bg_go, false);
                NGUITools.SetActive (label_go, false);
                bg_decor_top.enabled = false;
                bg_decor_bottom.enabled = false;
         
                arrow_go.transform.localRotation = Quaternion.Euler(0,0,180);               
                arrow_go.transform.localPosition = new Vector3(0, -90, 0)*AppConfig.Instance.dialogsMulty;
                v = _main_target_go.transform.localPosition;
                v.y = _main_target_go.transform.localPosition.y+195*AppConfig.Instance.dialogsMulty;
                v.z = -5;
                gameObject.transform.localPosition = v;
              }
            }
            break;
            // The x comes from the main target, shifted 60 * dialogsMulty left; the y comes from
            // the second target.
            case 20: {
              if ((LevelModel.Instance.current_level == 11)) {
                success = true;         

                arrow_go.transform.localRotation = Quaternion.Euler(0,0,0);               
                arrow_go.transform.localPosition = new Vector3(0, 90+addOnY, 0)*AppConfig.Instance.dialogsMulty;
                v = _target_go.transform.localPosition;
                v.x = _main_target_go.transform.localPosition.x - 60 * AppConfig.Instance.dialogsMulty;
                v.y = _target_go.transform.localPosition.y*1 -140*AppConfig.Instance.dialogsMulty - addOnY*AppConfig.Instance.dialogsMulty;
                v.z = -5;
                gameObject.transform.localPosition = v;
              }
            }
            break;
            case 21: {
              if ((LevelModel.Instance.current_level == 11)) {
                success = true;
                
                arrow_go.transform.localRotation = Quaternion.Euler(0,0,0);               
                arrow_go.transform.localPosition = new Vector3(0, 90+addOnY, 0)*AppConfig.Instance.dialogsMulty;
                v = _main_target_go.transform.localPosition;
                v.y = _main_target_go.transform.localPosition.y*1 -140*AppConfig.Instance.dialogsMulty - addOnY*AppConfig.Instance.dialogsMulty;
                v.z = -5;
                gameObject.transform.localPosition = v;
              }
            }
            break;
            case 22: {
              if ((LevelModel.Instance.current_level == 11)) {
                success = true;
                
                arrow_go.transform.localRotation = Quaternion.Euler(0,0,0);               
                arrow_go.transform.localPosition = new Vector3(0, 90+addOnY, 0)*AppConfig.Instance.dialogsMulty;
                v = _main_target_go.transform.localPosition;
                v.y = _main_target_go.transform.localPosition.y*1 -140*AppConfig.Instance.dialogsMulty - addOnY*AppConfig.Instance.dialogsMulty;
                v.z = -5;
                gameObject.transform.localPosition = v;
              }
            }
            break;
            case 23: {
              if ((LevelModel.Instance.current_level == 11)) {
                success = true;
                
                arrow_go.transform.localRotation = Quaternion.Euler(0,0,180);               
                arrow_go.transform.localPosition = new Vector3(0, -90-addOnY, 0)*AppConfig.Instance.dialogsMulty;
                v = _main_target_go.transform.localPosition;
                v.y = _main_target_go.transform.localPosition.y+195*AppConfig.Instance.dialogsMulty + addOnY*AppConfig.Instance.dialogsMulty;
                v.z = -5;
                gameObject.transform.localPosition = v;
              }
            }
            break;
            case 24:
            break;
          }
            
          if (!success) {
            NGUITools.SetActive (gameObject, false);
          }

                // The bounce axis is read from the quaternion's z. Euler(0,0,0) gives 0 and
                // Euler(0,0,180) gives 1, so those bounce vertically, while Euler(0,0,90) gives
                // about 0.707 and bounces horizontally.
                v = arrow_go.transform.localPosition;
                if (arrow_go.transform.localRotation.z == 0 || arrow_go.transform.localRotation.z == 1) {
                    v.y = v.y + _direction * _step;
                } else {
                    v.x = v.x + _direction * _step;
                }

                // The first tween moves 10 units out, and MoveArrow, with the direction flipped,
                // brings the arrow back, so it swings between its base and base + 10.
                TweenPosition tp = TweenPosition.Begin (arrow_go, 1.0f, v);
                tp.onFinished += MoveArrow;

                // The second arrow's tween has no handler of its own. It is restarted with the
                // same one-second duration each time the first arrow's tween ends, which keeps the
                // two in step.
                if (NGUITools.GetActive (arrow_2_go)) {
                    v = arrow_2_go.transform.localPosition;
                    v.y = v.y + _direction * _step;
                    tp = TweenPosition.Begin (arrow_2_go, 1.0f, v);
                }
                _direction = -_direction;
              }

            
      }
  
    /// <summary>
    /// Removing the handler before adding it again keeps handlers from piling up if Begin returns
    /// the same tweener. _direction is shared by both arrows and flips after each step.
    /// </summary>
    void MoveArrow (UITweener ui_tweener) {
      ui_tweener.onFinished -= MoveArrow;
      GameObject go = ui_tweener.gameObject;
      Vector3 v = go.transform.localPosition;
      if (go.transform.localRotation.z == 0 || go.transform.localRotation.z == 1) {
        v.y = v.y + _direction*_step;
      } else {
        v.x = v.x + _direction*_step;
      }
      TweenPosition tp = TweenPosition.Begin (go, 1.0f, v);
      tp.onFinished += MoveArrow;
      if (NGUITools.GetActive (arrow_2_go)) {
        v = arrow_2_go.transform.localPosition;
        v.y = v.y + _direction*_step;
        tp = TweenPosition.Begin(arrow_2_go, 1.0f, v);
      }
      _direction = -_direction;
    }
}
