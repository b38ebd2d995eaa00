-- A small bank for the example: one subject, three questions and a group question with two children,
-- all on one paper (the children too, as the group prints them from the paper's content).
INSERT INTO Subject VALUES ('650000000000000000000001', 'Toán');

INSERT INTO Question (QuestionID, ParentID, SubjectID, QuestionNbr, Question, NoOfAnswers, MaxAnswerLen, TheAnswer, Answer1, Answer2, Answer3, Answer4)
VALUES ('6500000000000000000000a1', NULL, '650000000000000000000001', 'T01', 'Hai cộng hai bằng bao nhiêu?', 4, 40, 2, '3', '4', '5', '6'),
       ('6500000000000000000000a2', NULL, '650000000000000000000001', 'T02', 'Số nào là số nguyên tố?', 4, 200, 3, 'Số 1, vì nó chỉ chia hết cho 1', 'Số 4, vì nó là số chẵn', 'Số 7, vì nó chỉ chia hết cho 1 và 7', 'Số 9, vì nó là số lẻ'),
       ('6500000000000000000000a3', NULL, '650000000000000000000001', 'T03', 'Mười chia năm bằng bao nhiêu?', 3, 40, 1, '2', '5', '50', NULL);

INSERT INTO Question (QuestionID, ParentID, SubjectID, QuestionNbr, Question, NoOfChildren)
VALUES ('6500000000000000000000b0', NULL, '650000000000000000000001', 'T04', 'Cho tam giác ABC vuông tại A, AB = 3, AC = 4. Trả lời các câu {<1>} đến {<2>}.', 2);

INSERT INTO Question (QuestionID, ParentID, SubjectID, QuestionNbr, Question, ChildYN, ChildOrderNo, NoOfAnswers, MaxAnswerLen, TheAnswer, Answer1, Answer2, Answer3, Answer4)
VALUES ('6500000000000000000000b1', '6500000000000000000000b0', '650000000000000000000001', 'T04.1', '(<1>) Cạnh BC dài bao nhiêu?', 1, 1, 4, 40, 3, '3', '4', '5', '7'),
       ('6500000000000000000000b2', '6500000000000000000000b0', '650000000000000000000001', 'T04.2', '(<2>)', 1, 2, 2, 40, 1, 'Diện tích là 6', 'Diện tích là 12', NULL, NULL);

INSERT INTO PaperContent (PaperID, QuestionID, OrderNo, a1, a2, a3, a4, a5)
VALUES ('650000000000000000000f01', '6500000000000000000000a1', 1, 1, 2, 3, 4, 5),
       ('650000000000000000000f01', '6500000000000000000000a2', 2, 2, 1, 3, 4, 5),
       ('650000000000000000000f01', '6500000000000000000000b0', 3, 1, 2, 3, 4, 5),
       ('650000000000000000000f01', '6500000000000000000000b1', 4, 2, 1, 3, 4, 5),
       ('650000000000000000000f01', '6500000000000000000000b2', 5, 1, 2, 3, 4, 5),
       ('650000000000000000000f01', '6500000000000000000000a3', 6, 1, 3, 2, 4, 5);
